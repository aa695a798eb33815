using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Umbrella.SharePoint.Properties;

namespace Umbrella.SharePoint
{
    /// <summary>
    /// One downloadable, password-protected zip of SharePoint's installation files for a language.
    /// </summary>
    public sealed class SharePointInstallationFile
    {
        public int LanguageLCID { get; set; }
        public string ZipDownloadUrl { get; set; }
        public string ZipPassword { get; set; }

        public string GetZipFilename()
        {
            return Path.GetFileName(new System.Uri(ZipDownloadUrl).LocalPath);
        }
    }

    public sealed class SharePointLanguage
    {
        public int LCID { get; set; }
        public string ISO { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// Reads the package list (the setting InstallationPackageListPath) and places each package's
    /// files in the installation temp folder.
    /// </summary>
    public sealed class InstallationPackagesManager
    {
        private const int CoreLanguageLCID = 1033;

        private static XElement LoadPackageList()
        {
            return XElement.Load(Settings.Default.InstallationPackageListPath);
        }

        public IEnumerable<SharePointInstallationFile> GetInstallationFileList()
        {
            // A missing lcid attribute makes the int cast throw, while missing url or password
            // become null. ToList reads the file once, so errors surface here rather than later
            // during enumeration.
            return LoadPackageList().Elements("file").Select(f => new SharePointInstallationFile
            {
                LanguageLCID = (int)f.Attribute("lcid"),
                ZipDownloadUrl = (string)f.Attribute("url"),
                ZipPassword = (string)f.Attribute("password")
            }).ToList();
        }

        public IEnumerable<SharePointLanguage> GetLanguageList()
        {
            return LoadPackageList().Elements("language").Select(l => new SharePointLanguage
            {
                LCID = (int)l.Attribute("lcid"),
                ISO = (string)l.Attribute("iso"),
                Title = (string)l.Attribute("title")
            }).ToList();
        }

        public DirectoryInfo GetExtractionDirectory(SharePointInstallationFile file)
        {
            // Each language extracts into a subfolder of the temp directory named by its LCID, for
            // example "<temp>\1033".
            return new DirectoryInfo(Path.Combine(new InstallationManager().InstallationTempDir.FullName, file.LanguageLCID.ToString()));
        }

        public DirectoryInfo GetCoreExtractionDirectory()
        {
            // A throwaway file object only reuses the path rule, so the core files land in the
            // CoreLanguageLCID folder.
            return GetExtractionDirectory(new SharePointInstallationFile { LanguageLCID = CoreLanguageLCID });
        }
    }
}
