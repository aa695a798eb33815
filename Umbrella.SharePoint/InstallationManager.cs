using System.IO;
using log4net;
using Microsoft.Win32;
using Umbrella.Whs;
using Umbrella.Whs.Properties;

namespace Umbrella.SharePoint
{
    /// <summary>
    /// Represents a class that tells what is installed and keeps the installation's temp folder and
    /// release id.
    /// </summary>
    public sealed class InstallationManager
    {
        private const string InstallationReleaseIdName = "InstallationReleaseId";
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{";

        private readonly ILog _log = LogManager.GetLogger(typeof(InstallationManager));

        private static bool IsProductInstalled(string productCode)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UninstallKeyPath + productCode + "}"))
                return key != null;
        }

        public bool IsSSEEInstalled
        {
            get { return IsProductInstalled(Constants.SqlServerEmbeddedEditionProductCode); }
        }

        public bool IsSharePointInstalled
        {
            get { return IsProductInstalled(Constants.SharePointWss30ProductCode); }
        }

        /// <summary>
        /// Gets the folder <c>SharePointSetup</c> in the non-duplicated application folder.
        /// </summary>
        public DirectoryInfo InstallationTempDir
        {
            get { return new DirectoryInfo(Path.Combine(ApplicationFolders.Instance.NonDuplicatedDir.FullName, "SharePointSetup")); }
        }

        public void CleanupInstallationTempDir()
        {
            DirectoryInfo dir = InstallationTempDir;
            _log.Info("Cleaning up installation temp folder: " + dir.FullName);
            if (dir.Exists) dir.Delete(true);
        }

        /// <summary>
        /// Gets the release id that the installation stored; 0 where none is stored.
        /// </summary>
        public int InstallationReleaseId
        {
            get
            {
                using (RegistryKey key = UmbrellaRegistry.OpenKey())
                    return (int)key.GetValue(InstallationReleaseIdName, 0);
            }
        }

        public void SetInstallationReleaseId()
        {
            using (RegistryKey key = UmbrellaRegistry.OpenKey())
                key.SetValue(InstallationReleaseIdName, UmbrellaVersion.VersionId, RegistryValueKind.DWord);
        }
    }
}
