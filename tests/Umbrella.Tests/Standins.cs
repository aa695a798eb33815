using System;
using System.IO;
using Instances.Contracts;
using Instances.Standin;
using Xunit;

namespace Umbrella.Tests
{
   /// <summary>
   /// Points the stand-ins at a fresh folder of this test run (shared by the application domains
   /// of the run) and starts the Instances stand-in.
   /// </summary>
   public static class Standins
   {
      public static readonly string RepoDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
      public static readonly string Root = Environment.GetEnvironmentVariable("UMBRELLA_TEST_ROOT") ?? Path.Combine(Path.GetTempPath(), "umbrella-tests-" + Guid.NewGuid().ToString("N"));
      public static readonly string Store = Path.Combine(Root, "instances-store");
      public static readonly string ReleasesFile = Path.Combine(Root, "releases.xml");
      static bool _initialized;

      public static void Init()
      {
         lock (typeof(Standins))
         {
            if (_initialized) return;
            _initialized = true;
            bool firstDomain = Environment.GetEnvironmentVariable("UMBRELLA_TEST_ROOT") == null;
            Environment.SetEnvironmentVariable("UMBRELLA_TEST_ROOT", Root);
            Environment.SetEnvironmentVariable("WHS_ROOT", Path.Combine(Root, "whs"));
            Environment.SetEnvironmentVariable("SERVICES_DIR", Path.Combine(Root, "services"));
            Environment.SetEnvironmentVariable("LOCAL_ACCOUNTS", Path.Combine(Root, "local-accounts.xml"));
            if (firstDomain) Environment.SetEnvironmentVariable("PATH", Path.Combine(RepoDir, "stubs", "commands") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Directory.CreateDirectory(Path.Combine(Root, "whs"));
            Directory.CreateDirectory(Path.Combine(Root, "services"));
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Runs the console stand-in's Main (without arguments it returns at once): the console
            // becomes this domain's entry assembly, as when it loads the add-in.
            AppDomain.CurrentDomain.ExecuteAssembly(typeof(HomeServerConsole.SettingsWindow).Assembly.Location);
            Environment.SetEnvironmentVariable("UMBRELLA_SERVICE_DIR", AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "Umbrella.Tests"), "Umbrella.Whs.Service"));
            // What a run's .config would carry, pointed at this run's stand-ins.
            SetSetting(typeof(InstancesServiceClientFactory), "Instances.Contracts.Properties.Settings", "InstancesServiceEndpoint", "http://127.0.0.1:38090/Instances/Services/Instances.svc");
            var whs = Umbrella.Whs.Properties.Settings.Default;
            whs["SingeltonServiceStartStopTimeout"] = TimeSpan.FromSeconds(30);
            whs["MinUserRecognizeSeconds"] = TimeSpan.FromSeconds(0.5);
            Umbrella.SharePoint.Properties.Settings.Default["PsConfigPath"] = Path.Combine(RepoDir, "stubs", "commands", "psconfig");
            Umbrella.SharePoint.Properties.Settings.Default["StsAdmPath"] = Path.Combine(RepoDir, "stubs", "commands", "stsadm");
            whs["ErrorReportingFilterIntervalSeconds"] = whs["ErrorReportingPersistIntervalSeconds"] = whs["ErrorReportingSubmitIntervalSeconds"] = 1;
            if (!firstDomain) return;
            // Windows Forms under mono serves best the thread that starts it: as in the console, that
            // is the one UI thread, not the thread of a wait dialog.
            TabHost.OnUiThread(() => { using (var form = new System.Windows.Forms.Form()) { form.Show(); System.Windows.Forms.Application.DoEvents(); } });
            WriteReleases();
            new InstancesStandin("http://127.0.0.1:38090/Instances/", ReleasesFile, Store);
         }
      }

      public static void SetSetting(Type typeInAssembly, string settingsClass, string name, object value)
      {
         var settings = (System.Configuration.ApplicationSettingsBase)typeInAssembly.Assembly.GetType(settingsClass).GetProperty("Default").GetValue(null);
         settings[name] = value;
      }

      /// <summary>Runs the body in a new application domain with the console as its entry assembly.</summary>
      public static void RunInNewDomain(CrossAppDomainDelegate body)
      {
         AppDomain domain = AppDomain.CreateDomain("console", null, AppDomain.CurrentDomain.SetupInformation);
         try
         {
            domain.ExecuteAssembly(typeof(HomeServerConsole.SettingsWindow).Assembly.Location);
            domain.DoCallBack(new Reported { Body = body }.Run);
         }
         finally { AppDomain.Unload(domain); }
      }

      /// <summary>Assertion failures cross the domain's border as plain exceptions.</summary>
      [Serializable]
      sealed class Reported
      {
         public CrossAppDomainDelegate Body;
         public void Run()
         {
            try { Body(); }
            catch (Exception ex) { throw new Exception(ex.ToString()); }
         }
      }

      public static void WaitFor(Func<bool> condition, string what, int seconds)
      {
         DateTime end = DateTime.Now.AddSeconds(seconds);
         while (!condition() && DateTime.Now < end) System.Threading.Thread.Sleep(100);
         Assert.True(condition(), what);
      }

      public static void DefineService()
      {
         File.Copy(Path.Combine(RepoDir, "stubs", "services", "Umbrella.service"), Path.Combine(Environment.GetEnvironmentVariable("SERVICES_DIR"), "Umbrella.service"), true);
      }

      public static void WriteReleases(params ReleaseInfo[] releases)
      {
         using (var f = File.Create(ReleasesFile)) InstancesStandin.ReleasesSerializer.Serialize(f, releases);
      }
   }
}
