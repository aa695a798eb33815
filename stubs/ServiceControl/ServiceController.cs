// Stand-in for System.ServiceProcess.ServiceController, which mono does not implement on Linux.
// A run defines each service in a file <name>.service in the folder that the environment variable
// SERVICES_DIR names (default: <temp>/services), with lines "start=", "stop=" and "query=", each a
// shell command; "query" exits with 0 while the service answers. An undefined service throws
// InvalidOperationException. After Start the status is StartPending until the service answers.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.ServiceProcess
{
   public enum ServiceControllerStatus { Stopped = 1, StartPending = 2, StopPending = 3, Running = 4 }

   public class ServiceController : IDisposable
   {
      readonly string _name;
      ServiceControllerStatus? _status;
      Process _starting;

      public ServiceController(string name)
      {
         _name = name;
      }

      public string ServiceName { get { return _name; } }

      public static string DefinitionsDir
      {
         get { return Environment.GetEnvironmentVariable("SERVICES_DIR") ?? Path.Combine(Path.GetTempPath(), "services"); }
      }

      public ServiceControllerStatus Status
      {
         get
         {
            if (_status == null) Refresh();
            return _status.Value;
         }
      }

      string Command(string key)
      {
         string file = Path.Combine(DefinitionsDir, _name + ".service");
         if (!File.Exists(file)) throw new InvalidOperationException("Service " + _name + " was not found on computer '.'.");
         string line = File.ReadAllLines(file).FirstOrDefault(l => l.StartsWith(key + "="));
         return line == null ? null : line.Substring(key.Length + 1);
      }

      static Process Shell(string command)
      {
         var psi = new ProcessStartInfo("/bin/sh", "-c \"" + command.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"") { UseShellExecute = false };
         return Process.Start(psi);
      }

      bool Answers()
      {
         string query = Command("query");
         if (query == null) return false;
         using (var p = Shell(query))
         {
            p.WaitForExit();
            return p.ExitCode == 0;
         }
      }

      public void Refresh()
      {
         bool answers = Answers();
         if (_starting != null && !answers && !(_starting.HasExited && _starting.ExitCode != 0))
            _status = ServiceControllerStatus.StartPending;
         else
         {
            _starting = null;
            _status = answers ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
         }
      }

      public void Start()
      {
         string start = Command("start");
         if (Answers()) throw new InvalidOperationException("An instance of the service is already running.");
         Console.WriteLine("[Service control] starting {0}", _name);
         _starting = Shell(start);
         _status = ServiceControllerStatus.StartPending;
      }

      /// <summary>
      /// Waits for the stop command to exit, whereas the real Stop only sends the stop request and
      /// returns.
      /// </summary>
      public void Stop()
      {
         string stop = Command("stop");
         if (!Answers()) throw new InvalidOperationException("The service " + _name + " has not been started.");
         Console.WriteLine("[Service control] stopping {0}", _name);
         using (var p = Shell(stop)) p.WaitForExit();
         _status = ServiceControllerStatus.StopPending;
      }

      public void WaitForStatus(ServiceControllerStatus desiredStatus)
      {
         WaitForStatus(desiredStatus, TimeSpan.MaxValue);
      }

      public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
      {
         DateTime start = DateTime.UtcNow;
         while (true)
         {
            Refresh();
            if (_status == desiredStatus) return;
            if (timeout != TimeSpan.MaxValue && DateTime.UtcNow - start > timeout)
               throw new TimeoutException("Time out has expired and the operation has not been completed.");
            Thread.Sleep(250);
         }
      }

      public void Dispose() { }
   }
}
