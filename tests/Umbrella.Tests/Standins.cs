using System;
using System.IO;
using Instances.Contracts;
using Instances.Standin;

namespace Umbrella.Tests
{
   /// <summary>
   /// Points the stand-ins at a fresh folder of this test run and starts the Instances stand-in at
   /// the endpoint that App.config names.
   /// </summary>
   public static class Standins
   {
      public static readonly string RepoDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
      public static readonly string Root = Path.Combine(Path.GetTempPath(), "umbrella-tests-" + Guid.NewGuid().ToString("N"));
      public static readonly string Store = Path.Combine(Root, "instances-store");
      public static readonly string ReleasesFile = Path.Combine(Root, "releases.xml");
      static InstancesStandin _instances;

      public static void Init()
      {
         lock (Store)
         {
            if (_instances != null) return;
            Environment.SetEnvironmentVariable("WHS_ROOT", Path.Combine(Root, "whs"));
            Environment.SetEnvironmentVariable("SERVICES_DIR", Path.Combine(Root, "services"));
            Environment.SetEnvironmentVariable("LOCAL_ACCOUNTS", Path.Combine(Root, "local-accounts.xml"));
            Environment.SetEnvironmentVariable("PATH", Path.Combine(RepoDir, "stubs", "commands") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Directory.CreateDirectory(Path.Combine(Root, "whs"));
            Directory.CreateDirectory(Path.Combine(Root, "services"));
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Runs the console stand-in's Main (without arguments it returns at once): the console
            // becomes this process's entry assembly, as when it loads the add-in.
            AppDomain.CurrentDomain.ExecuteAssembly(typeof(HomeServerConsole.SettingsWindow).Assembly.Location);
            Environment.SetEnvironmentVariable("UMBRELLA_SERVICE_DIR", AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "Umbrella.Tests"), "005_UmbrellaWhsService"));
            WriteReleases();
            // The test host has no entry assembly, so mono reads no .config for ApplicationSettingsBase:
            // the settings that a run's .config would carry are set here.
            SetSetting(typeof(InstancesServiceClientFactory), "Instances.Contracts.Properties.Settings", "InstancesServiceEndpoint", "http://127.0.0.1:38090/Instances/Services/Instances.svc");
            var whs = Umbrella.Whs.Properties.Settings.Default;
            whs["SingeltonServiceStartStopTimeout"] = TimeSpan.FromSeconds(30);
            whs["MinUserRecognizeSeconds"] = TimeSpan.FromSeconds(0.5);
            Umbrella.SharePoint.Properties.Settings.Default["PsConfigPath"] = Path.Combine(RepoDir, "stubs", "commands", "psconfig");
            Umbrella.SharePoint.Properties.Settings.Default["StsAdmPath"] = Path.Combine(RepoDir, "stubs", "commands", "stsadm");
            whs["ErrorReportingFilterIntervalSeconds"] = whs["ErrorReportingPersistIntervalSeconds"] = whs["ErrorReportingSubmitIntervalSeconds"] = 1;
            _instances = new InstancesStandin("http://127.0.0.1:38090/Instances/", ReleasesFile, Store);
         }
      }

      public static void SetSetting(Type typeInAssembly, string settingsClass, string name, object value)
      {
         var settings = (System.Configuration.ApplicationSettingsBase)typeInAssembly.Assembly.GetType(settingsClass).GetProperty("Default").GetValue(null);
         settings[name] = value;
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
