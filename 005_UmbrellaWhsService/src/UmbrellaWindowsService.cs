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
		private ServiceHost _host;

		public UmbrellaWindowsService()
		{
			ServiceName = SingletonServiceFactory.WindowsServiceName;
		}

		protected override void OnStart(string[] args)
		{
			LogFactory.Configure("Service");
			_host = new ServiceHost(typeof(SingletonService));
			_host.AddServiceEndpoint(typeof(ISingletonService), SingletonServiceFactory.CreateBinding(), Umbrella.Whs.Properties.Settings.Default.SingletonServiceEndpoint);
			_host.Open();
			var updateChecker = UpdateChecker.Instance;
			var errorReportingStats = ErrorReportingStats.Instance;
		}

		protected override void OnStop()
		{
			_host.Close();
		}

		public static void Main()
		{
			Run(new UmbrellaWindowsService());
		}
	}
}
