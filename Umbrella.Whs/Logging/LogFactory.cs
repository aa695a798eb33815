/*
 * Loads log4net settings from a file chosen by log name, then logs a startup banner.
 */
using System.IO;
using System.Reflection;
using Umbrella.Whs.Properties;

namespace Umbrella.Whs.Logging
{
   public sealed class LogFactory
   {
      public static void Configure(string logName)
      {
         if (string.IsNullOrEmpty(logName)) throw new System.ArgumentException("null or empty", "logName");

         // logName is formatted into Constants.Log4NetConfigPath; a missing file throws
         // FileNotFoundException with the full path before log4net is configured.
         FileInfo config = new FileInfo(string.Format(Constants.Log4NetConfigPath, logName));
         if (!config.Exists) throw new FileNotFoundException(config.FullName);

         log4net.Config.XmlConfigurator.Configure(config);

         log4net.ILog log = log4net.LogManager.GetLogger(typeof(LogFactory));
         log.Info("-------------------------------------------------------------- UMBRELLA --------------------------------------------------------------");
         log.Info("Instance ID: " + UmbrellaRegistry.GetInstanceId());
         // The version logged is that of the entry assembly, which is the running executable, not
         // this library.
         log.Info("Windows Home Server version: " + System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion);
         UmbrellaVersion.LogVersion();
      }
   }
}
