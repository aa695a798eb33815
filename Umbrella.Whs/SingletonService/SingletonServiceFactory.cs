/*
 * Wraps the local Windows service named Umbrella and a WCF client factory for ISingletonService.
 * The constructor builds the factory with CreateBinding, which the hosting service also uses, so
 * both sides agree on limits and transfer mode, and opens it against the configured endpoint. The
 * service methods refresh a shared ServiceController before reading its status. Start polls until
 * the service is Running, while stop waits through ServiceController.WaitForStatus; both are
 * bounded by the same configured timeout. Dispose shuts the factory down and releases the
 * controller.
 */
using System;
using System.ServiceModel;
using System.ServiceProcess;
using log4net;
using Umbrella.Whs.Properties;
using Instances.Contracts;

namespace Umbrella.Whs.SingletonService
{
   public sealed class SingletonServiceFactory : IDisposable
   {
      /// <summary>
      /// Stopped covers every status other than Running, so StartPending or Paused are also
      /// reported as Stopped.
      /// </summary>
      public enum ServiceStatus {
         NotInstalled = 0,
         Running = 1,
         Stopped = 2
      }
      public const string WindowsServiceName = "Umbrella";
      readonly ILog _log = LogManager.GetLogger(typeof(SingletonServiceFactory));
      ChannelFactory<ISingletonService> _factory;

      ServiceController _serviceController = new ServiceController(WindowsServiceName);

      /// <summary>
      /// Each read creates a new channel from the shared factory.
      /// </summary>
      public ISingletonService Channel { get { return _factory.CreateChannel(); } }
      public Uri Endpoint { get { return _factory.Endpoint.Address.Uri; } }
      public CommunicationState State { get { return _factory.State; } }

      public ServiceStatus IsWindowsServiceRunning()
      {
         try
         {
            // Refresh is needed because ServiceController caches the status it last read.
            _serviceController.Refresh();
            return _serviceController.Status == ServiceControllerStatus.Running ? ServiceStatus.Running : ServiceStatus.Stopped;
         }
         catch (System.InvalidOperationException ex)
         {
            // ServiceController throws InvalidOperationException when no service with this name
            // exists; that case is reported as NotInstalled rather than rethrown.
            _log.Warn("Codename 'Umbrella' Service not installed?", ex);
            return ServiceStatus.NotInstalled;
         }
         catch (Exception ex)
         {
            _log.Error("Failed to determine Codename 'Umbrella' Service status", ex);
            throw;
         }
      }

      public void StartWindowsService()
      {
         if (_log.IsDebugEnabled) _log.Debug("Starting Codename 'Umbrella' service...");
         try
         {
            _serviceController.Start();
            // The configured timeout bounds the wait for Running, which may come before any poll
            // sees StartPending.
            DateTime endTime = DateTime.Now.Add(Settings.Default.SingeltonServiceStartStopTimeout);
            // Each pass refreshes the status and then decides: Running ends the wait, Stopped
            // means the service quit during start-up, and any other status after the deadline
            // fails with the timeout.
            do
            {
               _serviceController.Refresh();
               if (_serviceController.Status == ServiceControllerStatus.Running)
                  break;
               else if (_serviceController.Status == ServiceControllerStatus.Stopped)
                  throw new Exception("Service did stop on start. See application event log for startup errors.");
               else if (DateTime.Now >= endTime)
                  throw new Exception("Codename 'Umbrella' service did not start within " + Settings.Default.SingeltonServiceStartStopTimeout);
            } while (true);
            _log.Info("Started Codename 'Umbrella' service");
         }
         catch (Exception ex)
         {
            _log.Error("Failed to start Codename 'Umbrella' Service", ex);
            throw;
         }
      }

      public void StopWindowsService()
      {
         if (_log.IsDebugEnabled) _log.Debug("Stopping Codename 'Umbrella' service...");
         try
         {
            _serviceController.Stop();
            // WaitForStatus throws a System.ServiceProcess.TimeoutException if Stopped is not
            // reached in time; it is logged and rethrown like any other failure.
            _serviceController.WaitForStatus(ServiceControllerStatus.Stopped, Settings.Default.SingeltonServiceStartStopTimeout);
            _log.Info("Stopped Codename 'Umbrella' service");
         }
         catch (Exception ex)
         {
            _log.Error("Failed to stop Codename 'Umbrella' Service", ex);
            throw;
         }
      }

      public SingletonServiceFactory()
      {
         EndpointAddress address = new EndpointAddress(new Uri(Settings.Default.SingletonServiceEndpoint));

         // The Faulted handler only logs; the factory stays faulted, and Dispose later aborts it.
         _factory = new ChannelFactory<ISingletonService>(CreateBinding(), address);
         _factory.Faulted += new EventHandler(factory_Faulted);
         _factory.Open();
      }

      /// <summary>
      /// The binding of the client and of the service that hosts ISingletonService.
      /// </summary>
      public static NetTcpBinding CreateBinding()
      {
         // Limits: 1 MiB (1048576 bytes) per received message, an 8 MiB buffer pool, 10 seconds to
         // open or close, and 10 minutes for send and receive.
         NetTcpBinding b = new NetTcpBinding();
         b.MaxReceivedMessageSize = 1048576;
         b.MaxBufferPoolSize = 1048576 * 8;
         b.OpenTimeout = new TimeSpan(0, 0, 10);
         b.CloseTimeout = new TimeSpan(0, 0, 10);
         b.ReceiveTimeout = new TimeSpan(0, 10, 0);
         b.SendTimeout = new TimeSpan(0, 10, 0);
         b.TransferMode = TransferMode.Streamed;
         return b;
      }

      void factory_Faulted(object sender, EventArgs e)
      {
         _log.Warn("WCF client faulted");
      }

      #region IDisposable Members

      public void Dispose()
      {
         if (_factory != null)
         {
            // Close on a faulted factory throws, so a faulted one is aborted.
            if (_factory.State == CommunicationState.Faulted) _factory.Abort(); else _factory.Close();
         }
         _serviceController.Dispose();
      }

      #endregion
   }
}
