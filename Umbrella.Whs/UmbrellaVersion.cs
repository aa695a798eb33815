using System;
using log4net;

namespace Umbrella.Whs
{
   public static class UmbrellaVersion
   {
      public const string Version = "0.0.1.5";
	  public const string VersionString = "0.0.1.5 CTP1 (offline)";
      public const int VersionId = 3;
      public const int SharePointVersionBuild = 6425;

      /// <summary>
      /// Same value as ApplicationFolders.NonDuplicatedId.
      /// </summary>
      public static readonly Guid ProductId = new Guid("f13fd7c7-cb8f-4959-aa4d-89204d65e3ad");

      public static void LogVersion()
      {
         ILog log = LogManager.GetLogger(typeof(UmbrellaVersion));
         log.InfoFormat("Codename 'Umbrella' - {0} (#{1})", VersionString, VersionId);
      }
   }
}
