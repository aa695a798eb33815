// Stand-in for the Home Server Console program: loads the add-in assembly, creates each
// ISettingsTab through its (int, int, IConsoleServices) constructor and shows it in a settings
// window with OK, Cancel and Apply. Apply and OK commit the tabs; OpenUrl prints the address.
// Usage: HomeServerConsole.exe ADDIN-ASSEMBLY
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.HomeServer.Extensibility;

namespace HomeServerConsole
{
   public sealed class SettingsWindow : Form, IConsoleServices
   {
      readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
      public readonly Button OkButton = new Button { Text = "OK", AutoSize = true };
      public readonly Button CancelButtonOfWindow = new Button { Text = "Cancel", AutoSize = true };
      public readonly Button ApplyButton = new Button { Text = "Apply", AutoSize = true, Enabled = false };

      public SettingsWindow(Assembly addin)
      {
         Text = "Windows Home Server Settings";
         // The add-in's designers lay out for 6 x 13 pixels a character (AutoScaleDimensions), the
         // measures of the home server's console font; mono's sans-serif font has them at 7.5
         // points, so the tab's panels keep their designed sizes instead of growing past the tab.
         Font = new Font(FontFamily.GenericSansSerif, 7.5F);
         ClientSize = new Size(420, 490);
         StartPosition = FormStartPosition.CenterScreen;
         var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
         buttons.Controls.AddRange(new Control[] { ApplyButton, CancelButtonOfWindow, OkButton });
         Controls.Add(_tabs);
         Controls.Add(buttons);
         foreach (Type type in addin.GetTypes().Where(t => typeof(ISettingsTab).IsAssignableFrom(t) && !t.IsAbstract))
         {
            var tab = (ISettingsTab)Activator.CreateInstance(type, 390, 410, (IConsoleServices)this);
            var page = new TabPage(tab.TabText) { Tag = tab };
            page.Controls.Add(tab.TabControl);
            _tabs.TabPages.Add(page);
         }
         ApplyButton.Click += (s, e) => { Commit(); ApplyButton.Enabled = false; };
         OkButton.Click += (s, e) => { Commit(); Close(); };
         CancelButtonOfWindow.Click += (s, e) => Close();
      }

      public ISettingsTab[] SettingsTabs
      {
         get { return _tabs.TabPages.Cast<TabPage>().Select(p => (ISettingsTab)p.Tag).ToArray(); }
      }

      void Commit()
      {
         foreach (ISettingsTab tab in SettingsTabs) tab.Commit();
      }

      public void OpenUrl(string url)
      {
         Console.WriteLine("[Console] open URL: " + url);
      }

      public void EnableSettingsApply()
      {
         ApplyButton.Enabled = true;
      }

      [STAThread]
      public static int Main(string[] args)
      {
         if (args.Length != 1)
         {
            Console.Error.WriteLine("usage: HomeServerConsole.exe ADDIN-ASSEMBLY");
            return 2;
         }
         Application.EnableVisualStyles();
         Application.Run(new SettingsWindow(Assembly.LoadFrom(Path.GetFullPath(args[0]))));
         return 0;
      }
   }
}
