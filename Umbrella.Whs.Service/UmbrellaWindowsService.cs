using System;
using System.ServiceModel;
using System.ServiceProcess;
using Umbrella.Whs.Logging;
using Umbrella.Whs.Service.ErrorReporting;
using Umbrella.Whs.SingletonService;

namespace Umbrella.Whs.Service
{
	/// <summary>
	/// The Windows service "Umbrella": hosts SingletonService for the console and starts the update
	/// checker and the error-reporting statistics.
	/// </summary>
	public sealed class UmbrellaWindowsService : ServiceBase
	{
		private readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(UmbrellaWindowsService));
		private ServiceHost _host;

		public UmbrellaWindowsService()
		{
			ServiceName = SingletonServiceFactory.WindowsServiceName;
		}

		protected override void OnStart(string[] args)
		{
			try
			{
				LogFactory.Configure("Service");
				string endpoint = Umbrella.Whs.Properties.Settings.Default.SingletonServiceEndpoint;
				_log.Info("Starting service, opening " + endpoint + " ...");
				_host = new ServiceHost(typeof(SingletonService));
				_host.AddServiceEndpoint(typeof(ISingletonService), SingletonServiceFactory.CreateBinding(), endpoint);
				_host.Open();
				// The first access to Instance creates the update checker, which starts its timer.
				var updateChecker = UpdateChecker.Instance;
				// The first access to Instance creates the error-reporting statistics, which start
				// submitting error reports when that is enabled.
				var errorReportingStats = ErrorReportingStats.Instance;
				_log.Info("Service started");
			}
			catch (Exception ex)
			{
				_log.Fatal("Failed to start service", ex);
				throw;
			}
		}

		protected override void OnStop()
		{
			try
			{
				_log.Info("Stopping service, closing the endpoint ...");
				_host.Close();
				_log.Info("Service stopped");
			}
			catch (Exception ex)
			{
				_log.Fatal("Failed to stop service", ex);
				throw;
			}
		}

		public static void Main()
		{
			Run(new UmbrellaWindowsService());
		}
	}
}
