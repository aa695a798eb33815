using System;
using System.IO;
using System.Linq;
using System.Threading;
using Instances.Contracts;
using Instances.Standin;
using Umbrella.Whs;
using Umbrella.Whs.SingletonService;
using Xunit;

namespace Umbrella.Tests
{
   /// <summary>
   /// Runs the Umbrella service under mono-service through the service-control stand-in and talks to
   /// it through SingletonServiceFactory, as the console does.
   /// </summary>
   public class ServiceTests
   {
      public ServiceTests() { Standins.Init(); }

      /// <summary>
      /// With WHS_ROOT unset this becomes a path relative to the working directory.
      /// </summary>
      static string Notification => Path.Combine(Environment.GetEnvironmentVariable("WHS_ROOT") ?? "", "notifications", "F13FD7C7-CB8F-4959_AA4D-89204D65E3AD_UpdateAvailable.txt");

      /// <summary>
      /// Each call takes a fresh channel and closes it in finally, even when the call throws, so
      /// failing calls leave no channel open.
      /// </summary>
      static T Call<T>(SingletonServiceFactory f, Func<ISingletonService, T> call)
      {
         var channel = f.Channel;
         try { return call(channel); }
         finally { ((System.ServiceModel.IClientChannel)channel).Close(); }
      }

      static ReleaseInfo Release(int id) { return new ReleaseInfo { ProductId = UmbrellaVersion.ProductId, ReleaseId = id, VersionString = "0.0." + id, ReleaseUrl = "https://umbrella.example/r" + id }; }

      [Fact]
      public void ServiceChecksUpdatesKeepsSettingsAndSubmitsErrors()
      {
         Standins.DefineService();
         Standins.WriteReleases(Release(2));
         DateTime started = DateTime.Now;
         using (var f = new SingletonServiceFactory())
         {
            // A service left running by an earlier run is stopped, so the start below begins from
            // a known state.
            if (f.IsWindowsServiceRunning() == SingletonServiceFactory.ServiceStatus.Running) f.StopWindowsService();
            f.StartWindowsService();
            try
            {
               Call(f, s => { s.Idle(); return 0; });
               // the timer's first check runs by itself
               Standins.WaitFor(() => Call(f, s => s.GetLastUpdateCheck()) > started, "timer check", 30);
               // errors left from earlier runs go first
               Call(f, s => { s.SetAllSettings(new SettingsAll { ErrorReportsSubmissionEnabled = true }); return 0; });
               Standins.WaitFor(() => Call(f, s => s.GetErrorReportingStatus()).Unsubmitted == 0, "earlier errors submitted", 30);
               Call(f, s => { s.SetAllSettings(new SettingsAll { ErrorReportsSubmissionEnabled = false }); return 0; });

               // Release 9 is newer than release 2, so it is reported and announced in the
               // notification.
               Standins.WriteReleases(Release(2), Release(9));
               ReleaseInfo newer = Call(f, s => s.CheckNewerVersionNow());
               Assert.Equal(9, newer.ReleaseId);
               Assert.Equal("https://umbrella.example/r9", Call(f, s => s.GetNewerVersion()).ReleaseUrl);
               // The second line of the notification file carries the version string.
               Assert.Contains("0.0.9", File.ReadAllLines(Notification)[1]);

               // With release 3 as the only entry, no newer version is reported and the
               // notification file is removed.
               Standins.WriteReleases(Release(3));
               Assert.Null(Call(f, s => s.CheckNewerVersionNow()));
               Assert.Null(Call(f, s => s.GetNewerVersion()));
               Assert.False(File.Exists(Notification));
               DateTime lastCheck = Call(f, s => s.GetLastUpdateCheck());

               // a failing check reaches the caller and is logged as an error, which waits to be submitted
               File.WriteAllText(Standins.ReleasesFile, "not a releases file");
               Assert.ThrowsAny<Exception>(() => Call(f, s => s.CheckNewerVersionNow()));
               // A failed check leaves the last check time unchanged.
               Assert.Equal(lastCheck, Call(f, s => s.GetLastUpdateCheck()));
               Standins.WaitFor(() => Call(f, s => s.GetErrorReportingStatus()).Unsubmitted >= 3, "errors of the check, the manual check and the call persisted", 30);
               // Valid releases are restored so that the timer's own checks stop adding errors.
               Standins.WriteReleases(Release(3));
               // Taken now so the count after submitting can be compared with it.
               int submittedBefore = Call(f, s => s.GetErrorReportingStatus()).Submitted;

               Call(f, s => { s.SetErrorReportsSubmissionEnabled(true); return 0; });
               Standins.WaitFor(() => Call(f, s => s.GetErrorReportingStatus()).Unsubmitted == 0, "errors submitted", 30);
               var status = Call(f, s => s.GetErrorReportingStatus());
               Assert.True(status.Submitted > submittedBefore, "submitted count");
               Assert.False(status.IsSubmitting);
               // A Progress of 1 means the submission has finished.
               Assert.Equal(1f, status.Progress);
               // the service reports under the instance id that this process finds in the registry
               Assert.Contains(InstancesStandin.ReadStoredErrors(Standins.Store), e => e.Message == "Failed to check for update manually" && e.InstanceId == UmbrellaRegistry.GetInstanceId());

               // the choice and the last check are kept across a restart
               f.StopWindowsService();
               f.StartWindowsService();
               Assert.True(Call(f, s => s.GetAllSettings()).ErrorReportsSubmissionEnabled, "choice kept");
               Assert.True(Call(f, s => s.GetLastUpdateCheck()) > lastCheck.AddSeconds(-1), "last check kept"); // kept to the second
               // The submitted count survives the restart.
               Assert.Equal(status.Submitted, Call(f, s => s.GetErrorReportingStatus()).Submitted);
               Call(f, s => { s.SetAllSettings(new SettingsAll { ErrorReportsSubmissionEnabled = false }); return 0; });
               Assert.False(Call(f, s => s.IsErrorReportsSubmissionEnabled()));
            }
            finally
            {
               // Stopped in finally so a failed assertion does not leave the service running for
               // other tests.
               f.StopWindowsService();
            }
         }
      }
   }
}
