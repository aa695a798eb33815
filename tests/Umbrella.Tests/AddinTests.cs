using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.HomeServer.Controls;
using Microsoft.HomeServer.Extensibility;
using Microsoft.Win32;
using Umbrella.SharePoint;
using Umbrella.Whs;
using Umbrella.Whs.Properties;
using Umbrella.Whs.SingletonService;
using Umbrella.Whs.WhsAddin;
using Umbrella.Whs.WhsAddin.SettingsControls;
using Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation;
using Xunit;

namespace Umbrella.Tests
{
   /// <summary>
   /// Hosts the settings tab as the console does, with console services that record what the tab
   /// asks of them.
   /// </summary>
   public sealed class TabHost : Form, IConsoleServices
   {
      /// <summary>
      /// URLs the tab asked the console to open, in order; tests read the last entry or skip the
      /// first.
      /// </summary>
      public readonly List<string> Urls = new List<string>();
      public bool ApplyEnabled;
      public readonly UmbrellaSettingsTab Tab;

      public TabHost()
      {
         Tab = new UmbrellaSettingsTab(390, 410, this);
         Controls.Add(Tab);
         Show();
      }

      public void OpenUrl(string url) { Urls.Add(url); }
      public void EnableSettingsApply() { ApplyEnabled = true; }

      /// <summary>
      /// Type name of the first control inside the named flow panel, or null when that panel is
      /// empty. Throws when no control has that name.
      /// </summary>
      public string PanelIn(string flow) { return Tab.Controls.Find(flow, true)[0].Controls.Cast<Control>().Select(c => c.GetType().Name).FirstOrDefault(); }
      public T Find<T>(string name) where T : Control { return (T)Tab.Controls.Find(name, true).First(); }

      /// <summary>
      /// Keeps the message loop running while polling, so work that background threads post back to
      /// this thread can finish. The final assert checks the condition once more, so a timeout
      /// fails with the given text.
      /// </summary>
      public static void Pump(Func<bool> until, string what, int seconds = 40)
      {
         DateTime end = DateTime.Now.AddSeconds(seconds);
         while (!until() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
         Assert.True(until(), what);
      }

      static readonly System.Collections.Concurrent.BlockingCollection<Action> UiWork = new System.Collections.Concurrent.BlockingCollection<Action>();
      static Thread _uiThread;

      /// <summary>
      /// Runs the body on the one thread of the run that drives Windows Forms, as the console's
      /// own thread does: free of the test framework's synchronization context, so that Windows
      /// Forms installs its own and background work reports back to this thread.
      /// </summary>
      public static void OnUiThread(Action body)
      {
         // The UI thread is created once per run and kept. It must be STA for Windows Forms.
         lock (UiWork)
            if (_uiThread == null)
            {
               _uiThread = new Thread(() => { foreach (Action work in UiWork.GetConsumingEnumerable()) work(); }) { IsBackground = true };
               _uiThread.SetApartmentState(ApartmentState.STA);
               _uiThread.Start();
            }
         Exception error = null;
         using (var done = new ManualResetEventSlim())
         {
            // The exception is caught on the UI thread and rethrown on the caller with its
            // original stack. Calling OnUiThread from inside a body would hang, because done.Wait
            // would block the one thread that has to run the work.
            UiWork.Add(() => { try { body(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
            done.Wait();
         }
         if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
      }

      /// <summary>
      /// OnLinkClicked is protected. Invoking it through reflection raises LinkClicked for the
      /// first link, as a user's click would.
      /// </summary>
      public static void ClickLink(LinkLabel link)
      {
         typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
      }
   }

   public class AddinTests
   {
      /// <summary>
      /// Runs before every test, so each test starts from Standins' setup.
      /// </summary>
      public AddinTests() { Standins.Init(); }

      static readonly string SharePointKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{" + Constants.SharePointWss30ProductCode + "}";
      static string UmbrellaService { get { return Path.Combine(Environment.GetEnvironmentVariable("SERVICES_DIR"), "Umbrella.service"); } }

      static void SetSharePoint(bool installed, bool releaseId)
      {
         // Passing false means a missing key is not an error. A key is created only when installed
         // is true, and the tab reads its absence as SharePoint not installed.
         Registry.LocalMachine.DeleteSubKeyTree(SharePointKey, false);
         if (installed) Registry.LocalMachine.CreateSubKey(SharePointKey).Dispose();
         using (var key = UmbrellaRegistry.OpenKey())
            if (releaseId) key.SetValue("InstallationReleaseId", UmbrellaVersion.VersionId); else key.DeleteValue("InstallationReleaseId", false);
      }

      static void StopService()
      {
         using (var f = new SingletonServiceFactory())
            if (f.IsWindowsServiceRunning() == SingletonServiceFactory.ServiceStatus.Running) f.StopWindowsService();
      }

      [Fact]
      public void ConnectingDecidesTheSharePointState()
      {
         var installation = new InstallationManager();
         try
         {
            SetSharePoint(false, true);
            Assert.Equal(UmbrellaSettingsTab.SettingsState.SharePointNotInstalled, Connecting.DecideState(installation, false));
            SetSharePoint(true, false);
            Assert.Equal(UmbrellaSettingsTab.SettingsState.SharePointNotUmbrella, Connecting.DecideState(installation, false));
            SetSharePoint(true, true);
            // With the flag set to true, even an installation marked as Umbrella's gives
            // SharePointNotUmbrella.
            Assert.Equal(UmbrellaSettingsTab.SettingsState.SharePointNotUmbrella, Connecting.DecideState(installation, true));
            Assert.Equal(UmbrellaSettingsTab.SettingsState.Ready, Connecting.DecideState(installation, false));
         }
         finally { SetSharePoint(false, false); }
      }

      [Fact]
      public void ServiceNotRunningStartsTheServiceOrSaysWhy()
      {
         TabHost.OnUiThread(() =>
         {
            StopService();
            var messages = new List<string>();
            QMessageBox.Answer = (text, caption, buttons) => { messages.Add(caption); return DialogResult.OK; };
            try
            {
               // Without a definition file, the service controller throws, and the tab shows "Not
               // Installed" with no start link.
               File.Delete(UmbrellaService);
               using (var host = new TabHost())
               {
                  Assert.Equal("ServiceNotRunning", host.PanelIn("flowSharePoint"));
                  TabHost.Pump(() => host.Find<Label>("serviceStatusLabel").Text == "Not Installed", "not installed");
                  Assert.False(host.Find<LinkLabel>("startServiceLink").Visible);
               }

               // The start command fails and query never answers. The service falls back to
               // Stopped, and the failure must be reported in a message box.
               File.WriteAllText(UmbrellaService, "start=exit 1\nstop=true\nquery=false\n");
               using (var host = new TabHost())
               {
                  TabHost.Pump(() => host.Find<Label>("serviceStatusLabel").Text == "Stopped", "stopped after the failed start");
                  Assert.Contains("Starting service failed", messages);
                  var link = host.Find<LinkLabel>("startServiceLink");
                  Assert.True(link.Visible && link.Enabled);
                  var panel = link.Parent.Parent;
                  // The link has to lie inside the panel's client area, not clipped by it.
                  Assert.True(panel.ClientRectangle.Contains(panel.RectangleToClient(link.RectangleToScreen(link.ClientRectangle))), "link inside the panel");
               }

               SetSharePoint(false, false);
               Standins.DefineService();
               using (var host = new TabHost())
               {
                  // The real start can be slow, so this waits up to 90 seconds.
                  TabHost.Pump(() => host.PanelIn("flowSharePoint") == "SharePointNotInstalled", "connected after the start", 90);
                  Assert.Equal("UpdateStatus", host.PanelIn("flowAbout"));
                  Assert.Equal("ErrorReporting", host.PanelIn("flowMaintaince"));
               }
            }
            finally { QMessageBox.Answer = null; StopService(); }
         });
      }

      [Fact]
      public void PanelsOfARunningService()
      {
         TabHost.OnUiThread(() =>
         {
            Standins.DefineService();
            using (var f = new SingletonServiceFactory())
            {
               if (f.IsWindowsServiceRunning() != SingletonServiceFactory.ServiceStatus.Running) f.StartWindowsService();
               // Starts with submission off, so that ticking the box below is a change that needs
               // confirming.
               f.Channel.SetAllSettings(new SettingsAll { ErrorReportsSubmissionEnabled = false });
            }
            var answers = new Queue<DialogResult>();
            var messages = new List<string>();
            QMessageBox.Answer = (text, caption, buttons) => { messages.Add(caption); return answers.Count > 0 ? answers.Dequeue() : DialogResult.OK; };
            try
            {
               SetSharePoint(true, true);
               // Release 3 must count as no newer than the running version, so the first search
               // reports it as the latest.
               Standins.WriteReleases(new Instances.Contracts.ReleaseInfo { ProductId = UmbrellaVersion.ProductId, ReleaseId = 3, VersionString = "0.0.3" });
               using (var host = new TabHost())
               {
                  TabHost.Pump(() => host.PanelIn("flowSharePoint") == "SharePointReady", "ready");
                  var site = host.Find<LinkLabel>("openSharePointWebLink");
                  Assert.Equal(new WebsiteManager().UmbrellaWebsiteUrl.ToString(), site.Text);
                  TabHost.ClickLink(site);
                  Assert.Equal(site.Text, host.Urls.Last());

                  // About
                  Assert.Equal(UmbrellaRegistry.GetInstanceId().ToString(), host.Find<TextBox>("instanceId").Text);
                  Assert.Contains("0.0.1.5", host.Find<Label>("aboutVersionTextLabel").Text);
                  TabHost.ClickLink(host.Find<LinkLabel>("homepageLink"));
                  TabHost.ClickLink(host.Find<LinkLabel>("showLicenseLink"));
                  // Skip(1) leaves out the site URL opened at the start of this block.
                  Assert.Equal(new[] { Constants.HomepageUrl, Constants.LicenseUrl }, host.Urls.Skip(1));

                  // Update status: up to date, then a newer version after searching now
                  TabHost.ClickLink(host.Find<LinkLabel>("searchNowLink"));
                  TabHost.Pump(() => host.Find<Label>("updateStatusLabel").Text.StartsWith("No. This version is the latest"), "up to date");
                  Assert.False(host.Find<LinkLabel>("openReleaseLink").Visible);
                  Standins.WriteReleases(new Instances.Contracts.ReleaseInfo { ProductId = UmbrellaVersion.ProductId, ReleaseId = 8, VersionString = "0.0.8", ReleaseUrl = "https://umbrella.example/r8" });
                  TabHost.ClickLink(host.Find<LinkLabel>("searchNowLink"));
                  TabHost.Pump(() => host.Find<Label>("updateStatusLabel").Text.Contains("0.0.8"), "newer version");
                  TabHost.ClickLink(host.Find<LinkLabel>("openReleaseLink"));
                  Assert.Equal("https://umbrella.example/r8", host.Urls.Last());
                  // A releases file that cannot be read makes the service fail the call, which the
                  // tab must show as a failed search.
                  File.WriteAllText(Standins.ReleasesFile, "broken");
                  TabHost.ClickLink(host.Find<LinkLabel>("searchNowLink"));
                  TabHost.Pump(() => messages.Contains("Searching for new updates failed"), "search failure shown");
                  // Puts back a readable releases file for the rest of the test.
                  Standins.WriteReleases(new Instances.Contracts.ReleaseInfo { ProductId = UmbrellaVersion.ProductId, ReleaseId = 3 });

                  // Error reporting: No unticks, Yes enables Apply, and the commit reaches the service
                  var allow = host.Find<CheckBox>("allowSubmitting");
                  // Answering No to the confirmation must undo the tick and leave Apply off.
                  answers.Enqueue(DialogResult.No);
                  allow.Checked = true;
                  Assert.False(allow.Checked);
                  Assert.False(host.ApplyEnabled);
                  answers.Enqueue(DialogResult.Yes);
                  allow.Checked = true;
                  Assert.True(host.ApplyEnabled);
                  // Commit must carry the setting to the running service, checked through a new
                  // channel.
                  host.Tab.Commit();
                  using (var f = new SingletonServiceFactory()) Assert.True(f.Channel.GetAllSettings().ErrorReportsSubmissionEnabled);
                  TabHost.Pump(() => !host.Find<Control>("statusLabel").Text.StartsWith("Disabled"), "error reporting status");

                  allow.Checked = false;
                  host.Tab.Commit();
                  TabHost.Pump(() => host.Find<Control>("statusLabel").Text.StartsWith("Disabled"), "disabled");
                  using (var f = new SingletonServiceFactory()) Assert.False(f.Channel.GetAllSettings().ErrorReportsSubmissionEnabled);
               }

               SetSharePoint(true, false);
               using (var host = new TabHost())
               {
                  TabHost.Pump(() => host.PanelIn("flowSharePoint") == "SharePointNotUmbrella", "not Umbrella's SharePoint");
                  TabHost.ClickLink(host.Find<LinkLabel>("uninstallSharePointLink"));
                  Assert.Contains("UninstallSharePointManual", host.Urls.Last());
               }

               SetSharePoint(false, false);
               using (var host = new TabHost())
               {
                  TabHost.Pump(() => host.PanelIn("flowSharePoint") == "SharePointNotInstalled", "not installed");
                  string firstPage = null;
                  // Queued for the confirmation asked before the wizard opens.
                  answers.Enqueue(DialogResult.Yes);
                  EventHandler onIdle = null;
                  // The wizard runs modally, so ClickLink returns only after the wizard closes.
                  // This Idle handler runs inside the wizard's loop. It removes itself first so it
                  // acts only once, records the first page, and cancels.
                  onIdle = (s, e) =>
                  {
                     var wizard = Application.OpenForms.OfType<SharePointInstallationWizard>().FirstOrDefault();
                     if (wizard == null || wizard.CurrentPage == null || !wizard.Visible) return;
                     Application.Idle -= onIdle;
                     firstPage = wizard.CurrentPage.TitleText;
                     wizard.ClickButton("Cancel");
                  };
                  Application.Idle += onIdle;
                  TabHost.ClickLink(host.Find<LinkLabel>("installSharePointLink"));
                  Assert.Equal("Preparing installation...", firstPage);
                  // Cancelling must end in the "Installation aborted" message. After that, the tab
                  // has to connect again.
                  Assert.Contains("Installation aborted", messages);
                  TabHost.Pump(() => host.PanelIn("flowSharePoint") == "SharePointNotInstalled", "connected again after the wizard");
               }
            }
            finally { QMessageBox.Answer = null; SetSharePoint(false, false); StopService(); }
         });
      }
   }
}
