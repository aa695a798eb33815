using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.HomeServer.Controls;
using Microsoft.Win32;
using Umbrella.SharePoint;
using Umbrella.Whs;
using Umbrella.Whs.Properties;
using Umbrella.Whs.SingletonService;
using Umbrella.Whs.WhsAddin.Controls;
using Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation;
using Xunit;

namespace Umbrella.Tests
{
   public class WizardTests
   {
      public WizardTests() { Standins.Init(); }

      const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
      static readonly Assembly Addin = typeof(SharePointInstallationWizard).Assembly;

      static object Field(object o, string name) { return o.GetType().GetField(name, Any).GetValue(o); }

      static SharePointInstallationFile File(int lcid) { return new SharePointInstallationFile { LanguageLCID = lcid, ZipDownloadUrl = "http://127.0.0.1/wss30-" + lcid + ".zip" }; }

      static SharePointInstallationWizard NewWizard()
      {
         return new SharePointInstallationWizard
         {
            InstallationFiles = new List<SharePointInstallationFile> { File(1033), File(1031) },
            Languages = new List<SharePointLanguage> { new SharePointLanguage { LCID = 1033, ISO = "en", Title = "English" }, new SharePointLanguage { LCID = 1031, ISO = "de", Title = "Deutsch (German)" } },
         };
      }

      /// <summary>A page client of the wizard, as its WizardPageHost shows it.</summary>
      static Control NewClient(SharePointInstallationWizard wizard, string type)
      {
         // The true argument allows non-public constructors of the page types.
         var client = (WizardPageClientBase)Activator.CreateInstance(Addin.GetType("Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation." + type), true);
         // Sets the parent wizard just as the page host would before the page is shown.
         client.GetType().GetProperty("ParentWizard").SetValue(client, wizard);
         return client;
      }

      [Fact]
      public void ArgumentsAreEscapedForTheCommandLine()
      {
         MethodInfo escape = Addin.GetType("Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation.InstallStepConfigDbAndCentralAdmin").GetMethod("EscapeArgument", Any);
         Func<string, string> e = v => (string)escape.Invoke(null, new object[] { v });
         Assert.Null(e(null));
         Assert.Equal(@"pa\""ss", e(@"pa""ss"));
         // Backslashes that precede a quote are doubled and the quote gets one more, so a\"b
         // becomes a\\\"b and the callee still reads a backslash followed by a quote.
         Assert.Equal(@"a\\\""b", e(@"a\""b"));
         // A trailing backslash is doubled so that it cannot escape the closing quote placed
         // around the argument.
         Assert.Equal(@"C:\dir\\", e(@"C:\dir\"));
         // Backslashes that are not before a quote or at the end pass through unchanged, as in a
         // domain user name.
         Assert.Equal(@"VM\SharePointUser", e(@"VM\SharePointUser"));
      }

      [Fact]
      public void StepsRunInOrderWithTheirWeights()
      {
         TabHost.OnUiThread(() =>
         {
            using (var wizard = NewWizard())
            {
               // German is selected before English on purpose, so the test can check that the
               // English setup step still comes first.
               wizard.SelectedInstallationFiles = new List<SharePointInstallationFile> { File(1031), File(1033) };
               new InstallationPackagesManager().GetCoreExtractionDirectory().Create();
               Control step40 = NewClient(wizard, "Step40_Install");
               step40.GetType().GetMethod("CreateInstallationSteps", Any).Invoke(step40, null);
               var steps = ((IEnumerable)Field(step40, "_installSteps")).Cast<object>().ToList();
               var names = steps.Select(s => s.GetType().Name).ToList();
               var weights = steps.Select(s => (int)s.GetType().GetProperty("Weight").GetValue(s)).ToList();
               var expected = new List<string> { "InstallStepSharePointSetup", "InstallStepSharePointSetup", "InstallStepCreateServiceAccount", "InstallStepConfigDbAndCentralAdmin",
                  "InstallStepProvisionCentralAdmin", "InstallStepInstallServices", "InstallStepSecureResources", "InstallStepConfigureSearch", "InstallStepInstallFeatures",
                  "InstallStepCreateUmbrellaWebsite", "InstallStepCleanupTemp", "InstallStepFinalize" };
               // These add up to 983, or to 1083 with the embedded SQL Server step. Progress
               // percentages are computed against this total.
               var expectedWeights = new List<int> { 310, 80, 5, 180, 40, 40, 2, 20, 100, 200, 5, 1 };
               // The embedded SQL Server step, with weight 100, is only put in front of the others
               // when that server is not installed yet. The expected list therefore depends on the
               // machine.
               if (!new InstallationManager().IsSSEEInstalled)
               {
                  expected.Insert(0, "InstallStepSqlServerEmbeddedEdition");
                  expectedWeights.Insert(0, 100);
               }
               Assert.Equal(expected, names);
               Assert.Equal(expectedWeights, weights);
               // Even though German was selected first, the first setup step installs English. It
               // carries weight 310, and the language pack step carries 80.
               Assert.Equal("Installing SharePoint (English)", steps[names.IndexOf("InstallStepSharePointSetup")].GetType().GetProperty("Title").GetValue(steps[names.IndexOf("InstallStepSharePointSetup")]));
            }
         });
      }

      [Fact]
      public void ProgressMovesByTheWeightOfTheStepsDone()
      {
         TabHost.OnUiThread(() =>
         {
            using (var wizard = NewWizard())
            {
               Control step40 = NewClient(wizard, "Step40_Install");
               Type stepType = Addin.GetType("Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation.IInstallStep");
               // The field is typed by the add-in's step interface, so the list is built as a List
               // of that interface; SetValue would reject a List<object>.
               var steps = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(stepType));
               foreach (string name in new[] { "InstallStepSecureResources", "InstallStepProvisionCentralAdmin", "InstallStepInstallFeatures" })
                  steps.Add(Activator.CreateInstance(Addin.GetType("Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation." + name), true));
               step40.GetType().GetField("_installSteps", Any).SetValue(step40, steps);
               var worker = (BackgroundWorker)Field(step40, "installerBgWorker");
               var reports = new List<Tuple<int, string>>();
               worker.ProgressChanged += (s, e) => reports.Add(Tuple.Create(e.ProgressPercentage, (string)e.UserState));
               // The DoWork handler is called directly instead of through RunWorkerAsync, so the
               // steps run on this thread and every ProgressChanged report is already in the list
               // when the call returns.
               step40.GetType().GetMethod("installerBgWorker_DoWork", Any).Invoke(step40, new object[] { worker, new DoWorkEventArgs(null) });
               // weights 2, 40 and 100: 0 %, 2*100/142 and 42*100/142 before each step, then 100 %
               Assert.Equal(new[] { 0, 1, 29, 100 }, reports.Select(r => r.Item1));
               Assert.Equal(new[] { "Securing resources...", "Provisioning central administration...", "Installing features...", "Installation complete." }, reports.Select(r => r.Item2));
            }
         });
      }

      [Fact]
      public void EnglishIsAlwaysChosenAndTheUserInterfaceLanguageToo()
      {
         TabHost.OnUiThread(() =>
         {
            // The UI culture is restored in the finally block so that the following tests run
            // under the thread's original culture.
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
               foreach (var ui in new[] { "en-US", "de-DE" })
               {
                  Thread.CurrentThread.CurrentUICulture = new CultureInfo(ui);
                  using (var wizard = NewWizard())
                  {
                     Control step20 = NewClient(wizard, "Step20_SelectLanguagePacks");
                     ((WizardPageClientBase)step20).StartRealWork();
                     var rows = ((DataGridView)step20.Controls.Find("langs", true)[0]).Rows.Cast<DataGridViewRow>().ToList();
                     // Rows are ordered by title, so German comes before English whatever the UI
                     // culture is.
                     Assert.Equal(new[] { "Deutsch (German)", "English" }, rows.Select(r => (string)r.Cells[2].Value));
                     Assert.True(rows[1].ReadOnly && (bool)rows[1].Cells[0].Value);
                     Assert.False(rows[0].ReadOnly);
                     // German is only preselected when the UI culture is German. English is always
                     // checked and cannot be changed.
                     Assert.Equal(ui == "de-DE", (bool)rows[0].Cells[0].Value);
                  }
               }
            }
            finally { Thread.CurrentThread.CurrentUICulture = culture; }
         });
      }

      [Fact]
      public void CancelDuringAnExtractionStartsNoQueuedOne()
      {
         TabHost.OnUiThread(() =>
         {
            var messages = new List<string>();
            // Yes-or-No questions are answered Yes and everything else OK, and each caption is
            // recorded so the abort message can be checked.
            QMessageBox.Answer = (text, caption, buttons) => { messages.Add(caption); return buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK; };
            var installation = new InstallationManager();
            try
            {
               using (var wizard = NewWizard())
               using (var site = new DownloadSite.DownloadSite("http://127.0.0.1:38095/", Path.Combine(Standins.Root, "downloads")))
               {
                  Umbrella.SharePoint.Properties.Settings.Default["InstallationPackageListPath"] = site.PackageList;
                  var files = new InstallationPackagesManager().GetInstallationFileList().ToList();
                  installation.InstallationTempDir.Create();
                  foreach (var f in files)
                     System.IO.File.Copy(Path.Combine(Standins.Root, "downloads", f.GetZipFilename()), Path.Combine(installation.InstallationTempDir.FullName, f.GetZipFilename()), true);
                  wizard.SelectedInstallationFiles = files;
                  Control step30 = NewClient(wizard, "Step30_Download");
                  step30.GetType().GetField("_toDownload", Any).SetValue(step30, new Queue<SharePointInstallationFile>());
                  // Nothing is left to download and every file is queued for extraction, so
                  // TriggerNextExtraction starts the first file and the cancel comes while it
                  // runs.
                  step30.GetType().GetField("_toExtract", Any).SetValue(step30, new Queue<SharePointInstallationFile>(files));
                  step30.GetType().GetMethod("TriggerNextExtraction", Any).Invoke(step30, null);
                  step30.GetType().GetMethod("Step30_Download_CancelButtonClick", Any).Invoke(step30, new object[] { null, EventArgs.Empty });
                  var worker = (BackgroundWorker)Field(step30, "extractBgWorker");
                  // Waits until the running extraction has ended and the cancel observer timer has
                  // stopped.
                  TabHost.Pump(() => !worker.IsBusy && !((System.Windows.Forms.Timer)Field(step30, "cancelObserverTimer")).Enabled, "cancelled");
                  // The second zip is still where it was copied. The test reads this as the queued
                  // extraction never having started after the cancel.
                  Assert.True(System.IO.File.Exists(Path.Combine(installation.InstallationTempDir.FullName, files[1].GetZipFilename())), "queued file not extracted");
                  Assert.Contains("Installation aborted", messages);
               }
            }
            finally { QMessageBox.Answer = null; installation.CleanupInstallationTempDir(); }
         });
      }

      sealed class WizardRun
      {
         public readonly List<string> Pages = new List<string>(), Messages = new List<string>();
         public string Panel;
      }

      /// <summary>
      /// Runs the wizard from the settings tab in the console with the download site's packages, the
      /// user choosing German too (or cancelling on the page named) and answering Yes or OK; gives the pages shown, the
      /// messages and the tab's panel afterwards.
      /// </summary>
      static WizardRun RunWizard(Action<string> changePackageList, string cancelOnPage = null)
      {
         // Removing both uninstall keys and the release id lets every run start with neither
         // product recorded as installed.
         foreach (string code in new[] { Constants.SharePointWss30ProductCode, Constants.SqlServerEmbeddedEditionProductCode })
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{" + code + "}", false);
         using (var key = UmbrellaRegistry.OpenKey()) key.DeleteValue("InstallationReleaseId", false);
         Standins.DefineService();
         Standins.WriteReleases(new Instances.Contracts.ReleaseInfo { ProductId = UmbrellaVersion.ProductId, ReleaseId = UmbrellaVersion.VersionId });
         System.IO.File.Copy(Path.Combine(Standins.RepoDir, "stubs", "services", "mssql$microsoft##ssee.service"), Path.Combine(Environment.GetEnvironmentVariable("SERVICES_DIR"), "mssql$microsoft##ssee.service"), true);
         System.IO.File.WriteAllText(Constants.UmbrellaSharePointSolution, "solution");
         var run = new WizardRun();
         QMessageBox.Answer = (text, caption, buttons) => { run.Messages.Add(caption + ": " + text); return buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK; };
         EventHandler onIdle = (s, e) =>
         {
            var wizard = Application.OpenForms.OfType<SharePointInstallationWizard>().FirstOrDefault();
            // Idle fires many times per page. A page is only recorded, and acted on, when its
            // title differs from the last one recorded.
            if (wizard == null || wizard.CurrentPage == null || run.Pages.LastOrDefault() == wizard.CurrentPage.TitleText) return;
            run.Pages.Add(wizard.CurrentPage.TitleText);
            // The cancel check comes first, so cancelling on the language page happens before
            // German is ticked.
            if (wizard.CurrentPage.TitleText == cancelOnPage)
               wizard.ClickButton("Cancel");
            else if (wizard.CurrentPage.TitleText == "Select Language Packs")
            {
               var langs = (DataGridView)wizard.Controls.Find("langs", true)[0];
               langs.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[2].Value == "Deutsch (German)").Cells[0].Value = true;
               wizard.ClickButton("Ok");
            }
         };
         using (var site = new DownloadSite.DownloadSite("http://127.0.0.1:38095/", Path.Combine(Standins.Root, "downloads")))
         {
            // The list is changed before its path is set and before the tab opens, so the wizard
            // reads the altered list.
            changePackageList(site.PackageList);
            Umbrella.SharePoint.Properties.Settings.Default["InstallationPackageListPath"] = site.PackageList;
            Application.Idle += onIdle;
            try
            {
               using (var host = new TabHost())
               {
                  // The first wait is given 90 instead of the default, because the tab has to
                  // reach the not-installed panel before the link can be clicked.
                  TabHost.Pump(() => host.PanelIn("flowSharePoint") == "SharePointNotInstalled", "not installed", 90);
                  TabHost.ClickLink(host.Find<LinkLabel>("installSharePointLink"));
                  TabHost.Pump(() => host.PanelIn("flowSharePoint") != "Connecting", "connected again");
                  run.Panel = host.PanelIn("flowSharePoint");
               }
            }
            finally
            {
               // These are undone even on failure because one test calls RunWizard several times.
               // Each run needs its own message answers and a stopped service.
               Application.Idle -= onIdle;
               QMessageBox.Answer = null;
               using (var f = new SingletonServiceFactory()) f.StopWindowsService();
            }
         }
         return run;
      }

      [Fact]
      public void WizardInstallsSharePointFromTheConsole()
      {
         TabHost.OnUiThread(() =>
         {
            WizardRun run = RunWizard(list => { });
            Assert.Equal(new[] { "Preparing installation...", "Select Language Packs", "Downloading installation files...", "Installing SharePoint..." }, run.Pages);
            Assert.Contains(run.Messages, m => m.StartsWith("Installation complete"));
            Assert.Equal("SharePointReady", run.Panel);
            var installation = new InstallationManager();
            Assert.True(installation.IsSSEEInstalled && installation.IsSharePointInstalled);
            Assert.Equal(UmbrellaVersion.VersionId, installation.InstallationReleaseId);
            Assert.False(installation.InstallationTempDir.Exists);
            Assert.NotNull(new WebsiteManager().GetUmbrellaWebApplication());
            Assert.True(SharePointServiceAccount.Exists());
         });
      }

      [Fact]
      public void WizardAbortsOnCancelABadZipPasswordAFailedDownloadAndAFailingStep()
      {
         TabHost.OnUiThread(() =>
         {
            WizardRun run = RunWizard(list =>
            {
               var packages = System.Xml.Linq.XElement.Load(list);
               // A wrong password on the English zip makes extraction fail. The run reports
               // failure and then abort, and never reaches the install page.
               packages.Elements("file").First(f => (int)f.Attribute("lcid") == 1033).SetAttributeValue("password", "wrong");
               packages.Save(list);
            });
            Assert.Equal(new[] { "Preparing installation...", "Select Language Packs", "Downloading installation files..." }, run.Pages);
            Assert.Contains(run.Messages, m => m.StartsWith("Installation failed"));
            Assert.Contains(run.Messages, m => m.StartsWith("Installation aborted"));
            Assert.Equal("SharePointNotInstalled", run.Panel);

            // When a zip cannot be downloaded, the run stops on the download page and shows no
            // message box.
            run = RunWizard(list => System.IO.File.WriteAllText(list, System.IO.File.ReadAllText(list).Replace("wss30-1031.zip", "missing.zip")));
            Assert.Equal("Downloading installation files...", run.Pages.Last());
            Assert.Empty(run.Messages);
            Assert.Equal("SharePointNotInstalled", run.Panel);

            foreach (string page in new[] { "Select Language Packs", "Downloading installation files..." })
            {
               run = RunWizard(list => { }, page);
               Assert.Equal(page, run.Pages.Last());
               Assert.Contains(run.Messages, m => m.StartsWith("Cancel installation"));
               Assert.Equal("SharePointNotInstalled", run.Panel);
            }

            var settings = Umbrella.SharePoint.Properties.Settings.Default;
            object psconfig = settings["PsConfigPath"];
            // With psconfig missing, an install step fails after SharePoint itself is set up. That
            // leaves the tab showing SharePoint without Umbrella. The setting is restored in the
            // finally block.
            settings["PsConfigPath"] = Path.Combine(Standins.Root, "missing", "psconfig");
            try { run = RunWizard(list => { }); }
            finally { settings["PsConfigPath"] = psconfig; }
            Assert.Equal("Installing SharePoint...", run.Pages.Last());
            Assert.Contains(run.Messages, m => m.StartsWith("Installation failed"));
            Assert.Contains(run.Messages, m => m.StartsWith("Installation aborted"));
            Assert.Equal("SharePointNotUmbrella", run.Panel);
         });
      }
   }
}
