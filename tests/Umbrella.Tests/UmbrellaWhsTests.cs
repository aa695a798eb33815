using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.HomeServer.SDK.Interop.v1;
using Umbrella.Whs;
using Umbrella.Whs.Properties;
using Umbrella.Whs.SingletonService;
using Xunit;

namespace Umbrella.Tests
{
   public class UmbrellaWhsTests
   {
      public UmbrellaWhsTests() { Standins.Init(); }

      /// <summary>
      /// May be null when the variable is unset.
      /// </summary>
      static string WhsRoot { get { return Environment.GetEnvironmentVariable("WHS_ROOT"); } }

      [Fact]
      public void ApplicationFoldersAreCreatedOnceAndFoundAgain()
      {
         var folders = ApplicationFolders.Instance;
         DirectoryInfo nonDuplicated = folders.NonDuplicatedDir;
         DirectoryInfo duplicated = folders.DuplicatedDir;
         Assert.True(nonDuplicated.Exists);
         Assert.NotEqual(nonDuplicated.FullName, duplicated.FullName);
         // IsDuplicated is 0 for the non-duplicated folder and 1 for the duplicated one.
         Assert.Equal(0, folders.NonDuplicated.IsDuplicated);
         Assert.Equal(1, folders.Duplicated.IsDuplicated);
         File.WriteAllText(Path.Combine(nonDuplicated.FullName, "kept.txt"), "x");
         // Reading the property again yields the same folder, so the file written there is found.
         Assert.True(File.Exists(Path.Combine(folders.NonDuplicatedDir.FullName, "kept.txt")));
      }

      [Fact]
      public void HomeComputersAreListedSortedWithThisServer()
      {
         // Each line holds name, address and flag; a flag of 0 marks alpha offline. The "noip"
         // line has no address and is not listed. This machine is added to the list.
         File.WriteAllText(Path.Combine(WhsRoot, "computers.txt"), "zeta 127.0.0.3 1\nalpha 127.0.0.2 0\nnoip\n");
         var list = WhsComputers.Instance.LoadComputers();
         Assert.Equal(new[] { "alpha", "zeta", Environment.MachineName }.OrderBy(n => n).ToArray(), list.Select(c => c.Name).ToArray());
         var alpha = list.Single(c => c.Name == "alpha");
         Assert.True(alpha.IsOffline);
         Assert.Equal("alpha (127.0.0.2; offline)", alpha.ToString());
         Assert.False(list.Single(c => c.Name == Environment.MachineName).IsOffline);
      }

      [Fact]
      public void NotificationIsShownUpdatedHiddenAndHiddenAfterATime()
      {
         string file = Path.Combine(WhsRoot, "notifications", "n1.txt");
         var n = new WhsNotification("n1") { Title = "first", Severity = WHS_Notification_Severity.WHS_INFO };
         n.UpdateNotification();
         Assert.True(n.IsShown);
         Assert.Contains("first", File.ReadAllText(file));
         n.Title = "second";
         n.UpdateNotification();
         Assert.Contains("second", File.ReadAllText(file));
         n.HideNotification();
         Assert.False(n.IsShown);
         Assert.False(File.Exists(file));

         // The file is shown for 300 ms; the loop below waits up to 50 × 100 ms = 5 s for it to be
         // hidden.
         n.ShowNotification(TimeSpan.FromMilliseconds(300));
         Assert.True(File.Exists(file));
         for (int i = 0; i < 50 && n.IsShown; i++) Thread.Sleep(100);
         Assert.False(n.IsShown);
         Assert.False(File.Exists(file));
      }

      [Fact]
      public void RunProcessLoggedRunsAndReportsTheExitCode()
      {
         string marker = Path.Combine(Standins.Root, "ran.txt");
         // The marker path is single-quoted inside the double-quoted -c argument, so a path with
         // spaces stays one word.
         new RunProcessLogged("/bin/sh", "-c \"echo ok > '" + marker + "'\"", Standins.Root).Run();
         Assert.True(File.Exists(marker));
         var ex = Assert.Throws<ProcessFailedException>(() => new RunProcessLogged("/bin/sh", "-c \"exit 3\"", null).Run());
         Assert.Equal(3, ex.ExitCode);
         // The message carries the exit code in this exact form.
         Assert.Equal("Process failed with exit code: 3", ex.Message);
      }

      [Fact]
      public void GlobalMutexLocksAgainstOtherThreads()
      {
         var id = Guid.NewGuid();
         Func<bool> otherLocks = () =>
         {
            bool otherLocked = false;
            // Another GlobalMutex with the same id tries to lock from another thread, for up to
            // 200 ms.
            var t = new Thread(() => { using (var other = new GlobalMutex(id)) using (var l = other.TryLock(200)) otherLocked = l.IsLocked; });
            t.Start();
            t.Join();
            return otherLocked;
         };
         using (var mine = new GlobalMutex(id))
         {
            using (var forced = mine.ForceLock)
            {
               Assert.True(forced.IsLocked);
               // While the forced lock is held, the other thread cannot take it.
               Assert.False(otherLocks());
            }
            // the creator holds the mutex only inside a lock block
            Assert.True(otherLocks());
         }
      }

      [Fact]
      public void InstanceIdIsStoredInTheRegistry()
      {
         Guid id = UmbrellaRegistry.GetInstanceId();
         Assert.NotEqual(Guid.Empty, id);
         using (var key = UmbrellaRegistry.OpenKey())
            Assert.Equal(id.ToString(), key.GetValue("InstanceId"));
         // A second call returns the stored id instead of making a new one.
         Assert.Equal(id, UmbrellaRegistry.GetInstanceId());
      }

      [Fact]
      public void WaitDialogIsShownAndClosed()
      {
         var start = DateTime.Now;
         var wait = new UserRecognizeWait(true, "Testing");
         Thread.Sleep(300);
         // Dispose runs on another thread, which gets up to 20 seconds to return.
         var t = new Thread(wait.Dispose);
         t.Start();
         Assert.True(t.Join(TimeSpan.FromSeconds(20)), "the wait dialog did not close");
         // The dialog stays up at least MinUserRecognizeSeconds even though Dispose comes after
         // only 300 ms.
         Assert.True(DateTime.Now - start >= Settings.Default.MinUserRecognizeSeconds);
      }

      [Fact]
      public void HelpersFormatSizesRatesAndIds()
      {
         // 1536 / 1024 = 1.5 KB; the decimal comma is replaced so the check holds under any
         // culture.
         Assert.Equal("1.5 KB", UmbrellaHelpers.GetNiceFileSize(1536).Replace(',', '.'));
         // 5 × 1024⁴ bytes prints as 5120 GB, so GB is the largest unit.
         Assert.Equal("5120 GB", UmbrellaHelpers.GetNiceFileSize(5L * 1024 * 1024 * 1024 * 1024));
         Assert.Equal("2 Mb/s", UmbrellaHelpers.GetNiceDataRate(2 * 1024 * 1024));
         string id = UmbrellaHelpers.CreateId("ab", "c");
         Assert.Matches("^[0-9a-f]{40}$", id);
         // "ab","c" and "a","bc" must give different ids, so the parts are not simply joined.
         Assert.NotEqual(id, UmbrellaHelpers.CreateId("a", "bc"));
      }

      [Fact]
      public void AdministratorAccountNames()
      {
         // An empty domain file makes the e-mail address fall back to the machine name.
         File.WriteAllText(Path.Combine(WhsRoot, "domain.txt"), "");
         var admin = new AdministratorAccount();
         Assert.Equal(Environment.MachineName + @"\Administrator", admin.UserName);
         Assert.Equal("Administrator@" + Environment.MachineName, admin.EmailAddress);
         File.WriteAllText(Path.Combine(WhsRoot, "domain.txt"), "home.example");
         Assert.Equal("Administrator@home.example", new AdministratorAccount().EmailAddress);
         File.Delete(Path.Combine(WhsRoot, "domain.txt"));
      }

      [Fact]
      public void SettingsProviderGivesFileValuesElseDefaults()
      {
         var settings = new ProviderSettings();
         Assert.Equal("default", settings.Text);
         // The settings file is named after the full type name and lives in the duplicated folder.
         File.WriteAllText(Path.Combine(ApplicationFolders.Instance.DuplicatedDir.FullName, typeof(ProviderSettings).FullName + ".xml"),
            "<settings><setting name=\"Text\">from file</setting></settings>");
         Assert.Equal("from file", new ProviderSettings().Text);
      }

      sealed class ProviderSettings : ApplicationSettingsBase
      {
         [ApplicationScopedSetting, SettingsProvider(typeof(ApplicationFolderSettingsProvider)), DefaultSettingValue("default")]
         public string Text { get { return (string)this["Text"]; } }
      }

      [Fact]
      public void SingletonServiceFactoryControlsTheWindowsService()
      {
         string dir = Environment.GetEnvironmentVariable("SERVICES_DIR");
         string flag = Path.Combine(Standins.Root, "umbrella.running");
         File.Delete(Path.Combine(dir, "Umbrella.service"));
         using (var factory = new SingletonServiceFactory())
         {
            Assert.Equal(SingletonServiceFactory.ServiceStatus.NotInstalled, factory.IsWindowsServiceRunning());
            File.WriteAllText(Path.Combine(dir, "Umbrella.service"),
               "start=touch '" + flag + "'\nstop=rm -f '" + flag + "'\nquery=test -e '" + flag + "'\n");
            Assert.Equal(SingletonServiceFactory.ServiceStatus.Stopped, factory.IsWindowsServiceRunning());
            // the service answers before any poll sees StartPending
            var start = new Thread(() => { try { factory.StartWindowsService(); } catch { } }) { IsBackground = true };
            start.Start();
            Assert.True(start.Join(TimeSpan.FromSeconds(20)), "start returned");
            Assert.Equal(SingletonServiceFactory.ServiceStatus.Running, factory.IsWindowsServiceRunning());
            factory.StopWindowsService();
            Assert.Equal(SingletonServiceFactory.ServiceStatus.Stopped, factory.IsWindowsServiceRunning());

            // A start command that exits with 1 must surface as an Exception.
            File.WriteAllText(Path.Combine(dir, "Umbrella.service"), "start=exit 1\nstop=true\nquery=false\n");
            Assert.Throws<Exception>(() => factory.StartWindowsService());
         }
         File.Delete(Path.Combine(dir, "Umbrella.service"));
      }
   }
}
