using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Instances.Standin;
using log4net;
using log4net.Core;
using Umbrella.Whs.ErrorReporting;
using Umbrella.Whs.Logging;
using Xunit;

namespace Umbrella.Tests
{
   public class ErrorReportingTests
   {
      public ErrorReportingTests() { Standins.Init(); }

      /// <summary>
      /// NoInlining keeps ThrowingMethod as its own stack frame, so the error is attributed to it,
      /// matching the ClassName and MethodName expected below.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      static void ThrowingMethod() { throw new InvalidTimeZoneException("thrown for the test"); }

      [Fact]
      public void ErrorsArePersistedOncePerHashAndSubmitted()
      {
         LogFactory.Configure("Addin");
         var errors = ErrorReportingSingleton.Instance;
         var dir = new DirectoryInfo(ErrorReportingSingleton.ErrorReportingBaseDirPath);
         Exception thrown = null;
         try { ThrowingMethod(); } catch (Exception ex) { thrown = ex; }
         var report = new ErrorReportingSingleton.ErrorInfo { ClassName = typeof(ErrorReportingTests).FullName, MethodName = "ThrowingMethod", ErrorType = "InvalidTimeZoneException" };
         errors.AddException(thrown);
         // The same exception is added twice on purpose: both adds share one hash, so only one
         // file may result, as checked below.
         errors.AddException(thrown);
         LogManager.GetLogger(typeof(ErrorReportingTests)).Error("logged for the test");
         // A warning must not be reported; only the error above is expected among the stored
         // errors.
         LogManager.GetLogger(typeof(ErrorReportingTests)).Warn("only a warning");
         var logged = new ErrorReportingSingleton.ErrorInfo { ClassName = typeof(ErrorReportingTests).FullName, MethodName = "ErrorsArePersistedOncePerHashAndSubmitted", ErrorType = "LoggingEvent" };

         // Persisting runs off the test thread, so the test polls for both files for up to 15
         // seconds.
         Standins.WaitFor(() => File.Exists(Path.Combine(dir.FullName, report.PersistedErrorFilename)) && File.Exists(Path.Combine(dir.FullName, logged.PersistedErrorFilename)), "errors persisted", 15);
         Assert.Equal(1, dir.GetFiles(report.PersistedErrorFilename).Length);

         var progress = new List<int>();
         // The callback runs on the submitting thread, so the list is locked both here and where
         // it is read.
         ErrorReportingSingleton.OnErrorSubmittedDelegate onSubmitted = (e, index, total) => { lock (progress) progress.Add(index); };
         errors.OnErrorSubmitted += onSubmitted;
         try
         {
            errors.StartSubmittingErrors();
            Standins.WaitFor(() => !File.Exists(Path.Combine(dir.FullName, report.PersistedErrorFilename)) && !File.Exists(Path.Combine(dir.FullName, logged.PersistedErrorFilename)), "errors submitted", 15);
            errors.StopSubmittingErrors(true);
         }
         finally { errors.OnErrorSubmitted -= onSubmitted; }

         var stored = InstancesStandin.ReadStoredErrors(Standins.Store);
         Assert.Contains(stored, e => e.ErrorHash == report.ErrorHash && e.Message == "thrown for the test");
         Assert.Contains(stored, e => e.ErrorHash == logged.ErrorHash && e.Message == "logged for the test");
         Assert.DoesNotContain(stored, e => e.Message == "only a warning");
         lock (progress)
         {
            Assert.Equal(0, progress[0]);
            Assert.Contains(2, progress);
         }
      }

      /// <summary>Rounds of eight threads that add errors at once; each round waits for its files.</summary>
      [Fact]
      public void ErrorsFromManyThreadsAreAllPersisted()
      {
         var errors = ErrorReportingSingleton.Instance;
         string dir = ErrorReportingSingleton.ErrorReportingBaseDirPath;
         for (int round = 0; round < 4; round++)
         {
            var names = new List<string>();
            var threads = new List<Thread>();
            using (var go = new ManualResetEventSlim())
            {
               for (int t = 0; t < 8; t++)
               {
                  // Class "Thread" plus t and method "Error" plus round and index give each of the
                  // 8 × 120 = 960 events in a round its own file name. ToList evaluates them while
                  // t still holds this iteration's value.
                  var events = Enumerable.Range(0, 120).Select(i => new LoggingEvent(new LoggingEventData { LocationInfo = new LocationInfo("Thread" + t, "Error" + round + "." + i, "", ""), Message = "concurrent", TimeStampUtc = DateTime.UtcNow })).ToList();
                  names.AddRange(events.Select(e => new ErrorReportingSingleton.ErrorInfo { ClassName = e.LocationInformation.ClassName, MethodName = e.LocationInformation.MethodName, ErrorType = "LoggingEvent" }.PersistedErrorFilename));
                  threads.Add(new Thread(() => { go.Wait(); events.ForEach(errors.AddLoggingEvent); }));
               }
               threads.ForEach(t => t.Start());
               // Set only after every thread has started, so all eight are waiting and then add
               // their events at the same time.
               go.Set();
               threads.ForEach(t => t.Join());
            }
            try { Standins.WaitFor(() => names.All(n => File.Exists(Path.Combine(dir, n))), "every error persisted", 20); }
            finally { names.ForEach(n => File.Delete(Path.Combine(dir, n))); }
         }
      }
   }
}
