// Stand-in for the Home Server Console libraries (Microsoft.HomeServer.Extensibility, .Controls,
// .Common): the console's interfaces, its controls as plain Windows Forms controls, QMessageBox
// handing on to MessageBox, and the Wizard with its WizardPage. Only the members that the project
// calls. Licensing holds no key.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.HomeServer.Extensibility
{
   public interface IConsoleServices
   {
      void OpenUrl(string url);
      void EnableSettingsApply();
   }

   public interface IConsoleTab
   {
      bool GetHelp();
      Control TabControl { get; }
      Bitmap TabImage { get; }
      string TabText { get; }
   }

   public interface ISettingsTab
   {
      bool Commit();
      bool GetHelp();
      Guid SettingsGuid { get; }
      Control TabControl { get; }
      Bitmap TabImage { get; }
      string TabText { get; }
   }
}

namespace Microsoft.HomeServer.Common
{
   public static class Licensing
   {
      public static string XceedZipLibraryLicenseKey { get { return null; } }
      public static string XceedZipLibraryLicenseKeyEx { get { return null; } }
   }
}

namespace Microsoft.HomeServer.Controls
{
   public static class CommonSettings
   {
      public const string WizardStandardButtonNameApply = "Apply";
      public const string WizardStandardButtonNameBack = "< Back";
      public const string WizardStandardButtonNameCancel = "Cancel";
      public const string WizardStandardButtonNameClose = "Close";
      public const string WizardStandardButtonNameDone = "Done";
      public const string WizardStandardButtonNameFinish = "Finish";
      public const string WizardStandardButtonNameNext = "Next >";
      public const string WizardStandardButtonNameOk = "OK";
      public const string WizardStandardButtonNameRefresh = "Refresh";
      public const string WizardStandardButtonNameRestartLater = "Restart Later";
      public const string WizardStandardButtonNameRestartNow = "Restart Now";
      public const string WizardStandardButtonNameRetry = "Retry";
   }

   /// <summary>The console's status images: a filled circle in the status colour.</summary>
   public static class CommonImages
   {
      static Bitmap Circle(Color color)
      {
         var bitmap = new Bitmap(24, 24);
         using (var g = Graphics.FromImage(bitmap))
         using (var brush = new SolidBrush(color))
         {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.FillEllipse(brush, 2, 2, 20, 20);
         }
         return bitmap;
      }
      public static Bitmap StatusHealthy24 { get { return Circle(Color.ForestGreen); } }
      public static Bitmap StatusAtRisk24 { get { return Circle(Color.Orange); } }
      public static Bitmap StatusCritical24 { get { return Circle(Color.Firebrick); } }
   }

   public static class QMessageBox
   {
      /// <summary>
      /// When set, answers in place of the user (for automated runs); the message is printed.
      /// </summary>
      public static Func<string, string, MessageBoxButtons, DialogResult> Answer;

      public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
      {
         Console.WriteLine("[Console] message box \"{0}\": {1}", caption, text);
         return Answer != null ? Answer(text, caption, buttons) : MessageBox.Show(text, caption, buttons, icon);
      }
   }

   public class Line : Control
   {
      public Color Color { get; set; }
      protected override void OnPaint(PaintEventArgs e)
      {
         using (var pen = new Pen(Color)) e.Graphics.DrawLine(pen, 0, Height / 2, Width, Height / 2);
      }
   }

   /// <summary>A box with a header line and room for controls below it.</summary>
   public class LineBox : Panel
   {
      public LineBox()
      {
         Header = new Label { AutoSize = true, Location = new Point(0, 0), Font = new Font("Tahoma", 8F, FontStyle.Bold) };
         Controls.Add(Header);
      }
      public Label Header { get; private set; }
      public int LineHoriz { get; set; }
      public int LineMargin { get; set; }
      /// <summary>
      /// LineHoriz and LineMargin are kept but never used. The line always runs from the header's
      /// end to the right edge at half the header's height.
      /// </summary>
      protected override void OnPaint(PaintEventArgs e)
      {
         base.OnPaint(e);
         e.Graphics.DrawLine(Pens.LightSteelBlue, Header.Right + 4, Header.Height / 2, Width - 1, Header.Height / 2);
      }
   }

   public class WizardPageStateLine : Label { }

   public class FilledBar : Control
   {
      public enum EdgeStyles { Square, Rounded, SingleRounded }
      int _percentage;
      public Color BorderColor { get; set; }
      public Color FillColor { get; set; }
      public EdgeStyles EdgeStyle { get; set; }
      public int Minimum { get; set; }
      public int Maximum { get; set; }
      public int Value { get; set; }
      public int Percentage
      {
         get { return _percentage; }
         set { _percentage = Math.Max(0, Math.Min(100, value)); Invalidate(); }
      }
      /// <summary>
      /// Only Percentage drives the fill. Minimum, Maximum, Value and EdgeStyle are stored but not
      /// drawn, so the edges are always square.
      /// </summary>
      protected override void OnPaint(PaintEventArgs e)
      {
         using (var fill = new SolidBrush(FillColor)) e.Graphics.FillRectangle(fill, 0, 0, (Width - 1) * _percentage / 100, Height - 1);
         using (var border = new Pen(BorderColor)) e.Graphics.DrawRectangle(border, 0, 0, Width - 1, Height - 1);
      }
   }

   public class CustomTabControl : TabControl
   {
      public Color HeaderColor { get; set; }
      public Font HeaderFont { get; set; }
      public Color HeaderForeColor { get; set; }
      public Color TabHeaderColor { get; set; }
      /// <summary>
      /// Windows Forms calls OnDrawItem only when DrawMode is OwnerDrawFixed, and this stub never
      /// sets it. HeaderColor is not used.
      /// </summary>
      protected override void OnDrawItem(DrawItemEventArgs e)
      {
         TabPage page = TabPages[e.Index];
         using (var back = new SolidBrush(TabHeaderColor)) e.Graphics.FillRectangle(back, e.Bounds);
         int x = e.Bounds.X + 2;
         if (ImageList != null && page.ImageIndex >= 0 && page.ImageIndex < ImageList.Images.Count)
         {
            e.Graphics.DrawImage(ImageList.Images[page.ImageIndex], x, e.Bounds.Y + 2);
            x += ImageList.ImageSize.Width + 2;
         }
         TextRenderer.DrawText(e.Graphics, page.Text, HeaderFont ?? Font, new Point(x, e.Bounds.Y + 3), HeaderForeColor);
      }
   }

   /// <summary>
   /// A page of a Wizard: its contents control, its title and its buttons (by name; a null name
   /// hides the button) with the handlers hooked to them.
   /// </summary>
   public class WizardPage : UserControl
   {
      internal readonly Dictionary<string, List<EventHandler>> Handlers = new Dictionary<string, List<EventHandler>>();
      internal readonly Dictionary<string, string> Names = new Dictionary<string, string>();
      internal readonly Dictionary<string, bool> Enabled = new Dictionary<string, bool>();
      internal static readonly string[] Buttons = { "Back", "Ok", "Apply", "Cancel" };

      public WizardPage()
      {
         foreach (string b in Buttons) { Handlers[b] = new List<EventHandler>(); Enabled[b] = true; Names[b] = null; }
      }

      public Wizard ParentWizard { get; set; }
      public string TitleText { get; set; }
      public bool HideTopBannerAndLines { get; set; }
      public bool HideLeftBanner { get; set; }
      public Control ContentsControl { get; set; }

      string Name(string b, string value) { Names[b] = value; Changed(); return value; }
      bool Enable(string b, bool value) { Enabled[b] = value; Changed(); return value; }
      void Changed() { if (ParentWizard != null) ParentWizard.UpdateButtons(this); }

      public string BackButtonName { get { return Names["Back"]; } set { Name("Back", value); } }
      public string OkButtonName { get { return Names["Ok"]; } set { Name("Ok", value); } }
      public string ApplyButtonName { get { return Names["Apply"]; } set { Name("Apply", value); } }
      public string CancelButtonName { get { return Names["Cancel"]; } set { Name("Cancel", value); } }
      public bool BackButtonEnabled { get { return Enabled["Back"]; } set { Enable("Back", value); } }
      public bool OkButtonEnabled { get { return Enabled["Ok"]; } set { Enable("Ok", value); } }
      public bool ApplyButtonEnabled { get { return Enabled["Apply"]; } set { Enable("Apply", value); } }
      public bool CancelButtonEnabled { get { return Enabled["Cancel"]; } set { Enable("Cancel", value); } }
      public void BackButtonhook(EventHandler handler) { Handlers["Back"].Add(handler); }
      public void OkButtonhook(EventHandler handler) { Handlers["Ok"].Add(handler); }
      public void ApplyButtonhook(EventHandler handler) { Handlers["Apply"].Add(handler); }
      public void CancelButtonhook(EventHandler handler) { Handlers["Cancel"].Add(handler); }

      /// <summary>Lays the contents control out on the page.</summary>
      public void Init()
      {
         if (ContentsControl == null) return;
         Size = ContentsControl.Size;
         ContentsControl.Dock = DockStyle.Fill;
         Controls.Add(ContentsControl);
      }

      public virtual void StartRealWork() { }
   }

   /// <summary>
   /// A form that shows one of its registered page types at a time, with the page's title on top
   /// and its buttons below.
   /// </summary>
   public class Wizard : Form
   {
      readonly List<Type> _types = new List<Type>();
      readonly Label _title = new Label { Dock = DockStyle.Top, Height = 36, Font = new Font("Tahoma", 11F), Padding = new Padding(8) };
      readonly Panel _contents = new Panel { Dock = DockStyle.Fill };
      readonly FlowLayoutPanel _buttonBar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
      readonly Dictionary<string, Button> _buttons = new Dictionary<string, Button>();
      bool _shown;

      public Wizard()
      {
         FormBorderStyle = FormBorderStyle.FixedDialog;
         StartPosition = FormStartPosition.CenterScreen;
         ClientSize = new Size(520, 340);
         foreach (string b in WizardPage.Buttons.Reverse())
         {
            string name = b;
            var button = new Button { Visible = false, AutoSize = true, Name = name + "Button" };
            button.Click += (s, e) => { foreach (EventHandler h in CurrentPage.Handlers[name].ToList()) h(CurrentPage, e); };
            _buttons[name] = button;
            _buttonBar.Controls.Add(button);
         }
         Controls.Add(_contents);
         Controls.Add(_buttonBar);
         Controls.Add(_title);
         Shown += (s, e) => { _shown = true; if (CurrentPage != null) CurrentPage.StartRealWork(); };
      }

      public WizardPage CurrentPage { get; private set; }

      /// <summary>Registers the page types that this wizard can show.</summary>
      public void SetTypes(params Type[] pageTypes)
      {
         _types.Clear();
         _types.AddRange(pageTypes);
      }

      /// <summary>Shows a new page of the registered type; KeyNotFoundException for any other type.</summary>
      public void SetCurrentPanel(Type pageType)
      {
         if (!_types.Contains(pageType)) throw new KeyNotFoundException("page type not registered: " + pageType);
         var page = (WizardPage)Activator.CreateInstance(pageType, this, null, null);
         page.ParentWizard = this;
         WizardPage old = CurrentPage;
         CurrentPage = page;
         _contents.Controls.Clear();
         page.Dock = DockStyle.Fill;
         _contents.Controls.Add(page);
         _title.Text = page.TitleText;
         Console.WriteLine("[Console] wizard page: " + page.TitleText);
         UpdateButtons(page);
         if (old != null) old.Dispose();
         if (_shown) page.StartRealWork();
      }

      internal void UpdateButtons(WizardPage page)
      {
         if (page != CurrentPage) return;
         foreach (var b in _buttons)
         {
            string name = page.Names[b.Key];
            b.Value.Visible = name != null;
            b.Value.Text = name ?? string.Empty;
            b.Value.Enabled = page.Enabled[b.Key];
         }
      }

      /// <summary>Clicks a shown and enabled button of the current page, as the user does.</summary>
      public void ClickButton(string name)
      {
         Button button = _buttons[name];
         if (button.Visible && button.Enabled) button.PerformClick();
      }
   }
}
