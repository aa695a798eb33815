/*
 * Gives the process one shared object that supplies two Home Server application folders, a
 * non-duplicated one and a duplicated one, and creates each on first use. The private constructor
 * initializes a WHSInfoClass with the application name. If that fails, the error is logged as
 * fatal and rethrown, so Instance stays null and the next access tries again. Each folder getter
 * looks the folder up by its fixed Guid, with GetApplicationFolderSafe turning the not-found COM
 * error into null. Only then does it take that folder's own lock and look again before creating
 * it. The Dir properties repeat the whole lookup on every call and wrap the folder's Path.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.HomeServer.SDK.Interop.v1;
using log4net;
using Umbrella.Whs.Properties;
using System.Runtime.InteropServices;

namespace Umbrella.Whs
{
   public sealed class ApplicationFolders
   {
      public static readonly string HomeServerDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Windows Home Server";
      public static readonly string WindowsSystem32 = Environment.GetFolderPath(Environment.SpecialFolder.System);
      /// <summary>
      /// Fixed ids that the folders are looked up and created under; they differ only in the last
      /// hex digit, and NonDuplicatedId has the same value as UmbrellaVersion.ProductId.
      /// </summary>
      public static readonly Guid NonDuplicatedId = new Guid("f13fd7c7-cb8f-4959-aa4d-89204d65e3ad");
      public static readonly Guid DuplicatedId = new Guid("f13fd7c7-cb8f-4959-aa4d-89204d65e3ae");

      readonly ILog _log = LogManager.GetLogger(typeof(ApplicationFolders));

      private WHSInfoClass _whs;
      static object _instanceCreateLock = new object();
      static volatile ApplicationFolders _instance = null; //We cannot inline the ctor call since we check for null while locking in the Instance
      /// <summary>
      /// One lock per folder, so creating one folder does not wait on creation of the other.
      /// </summary>
      object _nonDuplicatedCreateLock = new object();
      object _duplicatedCreateLock = new object();

      public static ApplicationFolders Instance
      {
         get
         {
            if (_instance == null)
               lock (_instanceCreateLock) //must use explicit locking to allow us to check for null
                  if (_instance == null) //double check inside lock to prevent from concurrent calls from creating multiple instances
                     _instance = new ApplicationFolders();
            return _instance;
         }
      }

      private ApplicationFolders()
      {
         if (_log.IsDebugEnabled) _log.Debug("Creating singleton");

         try
         {
            _whs = new WHSInfoClass();
            _whs.Init(Constants.ApplicationName);
         }
         catch (Exception ex)
         {
            _log.Fatal("Failed to create singleton", ex);
            throw;
         }
      }

      public IApplicationFolder NonDuplicated
      {
         get
         {
            try
            {
               IApplicationFolder appFolder = GetApplicationFolderSafe(NonDuplicatedId);
               // The first lookup runs without a lock, so the common case of a folder that already
               // exists costs no locking.
               if (appFolder == null)
                  lock (_nonDuplicatedCreateLock)
                  {
                     _log.InfoFormat("Creating application folder: {1} ({0})", NonDuplicatedId, Constants.ApplicationFolderNonDuplicated);
                     appFolder = GetApplicationFolderSafe(NonDuplicatedId); //Check if some other caller already created the folder for us
                     if (appFolder == null)
                     {
                        appFolder = _whs.CreateApplicationFolder(NonDuplicatedId, Constants.ApplicationFolderNonDuplicated);
                        // The duplication flag is set only on a folder created here; a folder
                        // found by the lookup keeps whatever flag it already has.
                        appFolder.IsDuplicated = 0;
                     }
                  }
               return appFolder;
            }
            catch (Exception ex)
            {
               _log.Fatal("Failed to get non-duplicated application folder: " + NonDuplicatedId, ex);
               throw;
            }
         }
      }

      public DirectoryInfo NonDuplicatedDir
      {
         get
         {
            return new DirectoryInfo(NonDuplicated.Path);
         }
      }

      public IApplicationFolder Duplicated
      {
         get
         {
            try
            {
               IApplicationFolder appFolder = GetApplicationFolderSafe(DuplicatedId);
               if (appFolder == null)
                  lock (_duplicatedCreateLock)
                  {
                     _log.InfoFormat("Creating application folder: {1} ({0})", DuplicatedId, Constants.ApplicationFolderDuplicated);
                     appFolder = GetApplicationFolderSafe(DuplicatedId); //Check if some other caller already created the folder for us
                     if (appFolder == null)
                     {
                        appFolder = _whs.CreateApplicationFolder(DuplicatedId, Constants.ApplicationFolderDuplicated);
                        try
                        {
                           // If the platform throws NotImplementedException here, a warning is
                           // logged and the new folder is still returned as created.
                           appFolder.IsDuplicated = 1;
                        }
                        catch (NotImplementedException ex)
                        {
                           _log.Warn("Folder duplication still unsupported for application folders: " + DuplicatedId, ex);
                        }
                     }
                  }
               return appFolder;
            }
            catch (Exception ex)
            {
               _log.Fatal("Failed to get duplicated application folder: " + DuplicatedId, ex);
               throw;
            }
         }
      }

      public DirectoryInfo DuplicatedDir
      {
         get
         {
            return new DirectoryInfo(Duplicated.Path);
         }
      }

      /// <summary>
      /// Returns null only for the not-found COM error; any other exception propagates, and the
      /// folder getters log it as fatal and rethrow.
      /// </summary>
      private IApplicationFolder GetApplicationFolderSafe(Guid id)
      {
         try
         {
            return _whs.GetApplicationFolder(id);
         }
         catch (COMException ex)
         {
            if (ex.ErrorCode == unchecked((int)0x80070490)) return null; //ERROR_NOT_FOUND
            throw;
         }
      }
   }
}
