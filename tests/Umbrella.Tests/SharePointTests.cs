using System;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.Win32;
using Umbrella.SharePoint;
using Umbrella.Whs;
using Umbrella.Whs.Properties;
using Xunit;

namespace Umbrella.Tests
{
   public class SharePointTests
   {
      public SharePointTests() { Standins.Init(); }

      /// <summary>
      /// WHS_ROOT has no fallback here; Path.Combine throws if it is unset.
      /// </summary>
      static string DomainFile { get { return Path.Combine(Environment.GetEnvironmentVariable("WHS_ROOT"), "domain.txt"); } }

      /// <summary>
      /// Create throws once the account exists, so tests that only need an account go through here.
      /// </summary>
      public static SharePointServiceAccount EnsureServiceAccount()
      {
         return SharePointServiceAccount.Exists() ? SharePointServiceAccount.Load() : SharePointServiceAccount.Create();
      }

      [Fact]
      public void ServiceAccountIsCreatedOnceAndLoadedWithItsPassword()
      {
         // Without the stored account data, Load throws.
         using (var key = UmbrellaRegistry.OpenKey()) key.DeleteValue("SPUserData", false);
         Assert.Throws<InvalidOperationException>(() => SharePointServiceAccount.Load());
         // With both the registry value and the local accounts file gone, the account counts as
         // missing.
         File.Delete(Environment.GetEnvironmentVariable("LOCAL_ACCOUNTS"));
         Assert.False(SharePointServiceAccount.Exists());

         SharePointServiceAccount created = SharePointServiceAccount.Create();
         Assert.True(SharePointServiceAccount.Exists());
         // Generated passwords are 15 to 20 characters long.
         Assert.InRange(created.Password.Length, 15, 20);
         Assert.Throws<InvalidOperationException>(() => SharePointServiceAccount.Create());
         // The stored data must not contain the password as plain UTF-8 text.
         using (var key = UmbrellaRegistry.OpenKey())
            Assert.DoesNotContain(created.Password.ToClrString(), System.Text.Encoding.UTF8.GetString((byte[])key.GetValue("SPUserData")));

         SharePointServiceAccount loaded = SharePointServiceAccount.Load();
         Assert.Equal(created.Password.ToClrString(), loaded.Password.ToClrString());
         Assert.True(loaded.VerifyCredentials());
         Assert.Equal(Environment.MachineName + @"\SharePointUser", loaded.UserName);
      }

      /// <summary>
      /// Runs in an application domain of its own, whose in-memory farm has no Umbrella web site yet.
      /// </summary>
      [Fact]
      public void UmbrellaWebsiteIsCreatedDeployedAndMapped()
      {
         // The farm is kept in memory, so a fresh application domain gives a farm without the
         // Umbrella web site.
         Standins.RunInNewDomain(CreateWebsiteInAFreshFarm);
      }

      static void CreateWebsiteInAFreshFarm()
      {
         Standins.Init();
         EnsureServiceAccount();
         // The solution file must exist for deployment; a missing file throws, as checked at the
         // end.
         File.WriteAllText(Constants.UmbrellaSharePointSolution, "solution");
         File.WriteAllText(DomainFile, "http://home.example/");
         try
         {
            var website = new WebsiteManager();
            // The domain name is the host of the URL in domain.txt; the public URLs use port
            // 38080, and the secured one uses https.
            Assert.Equal("home.example", website.WhsDomainName);
            Assert.Equal(new Uri("https://home.example:38080"), website.UmbrellaDomainUrlSecured);
            Assert.Equal(new Uri("http://" + Environment.MachineName + ":38080"), website.UmbrellaWebsiteUrl);
            // 1031 is the language LCID, which the site collection takes over.
            website.CreateUmbrellaWebsite(1031);

            SPWebApplication app = website.GetUmbrellaWebApplication();
            Assert.True(app.IsProvisioned);
            Assert.Equal(3, app.Properties[WebsiteManager.PropertyUmbrellaReleaseId]);
            Assert.Contains(app.DeployedSolutions, s => s.Name == Constants.UmbrellaSharePointSolution);
            var site = app.Sites.Single();
            Assert.Equal(1031u, site.Language);
            Assert.Equal(new AdministratorAccount().UserName, site.OwnerLogin);
            Assert.Equal(Environment.MachineName + @"\SharePointUser", site.SecondaryContactLogin);
            Assert.True(app.SelfServiceSiteCreationEnabled);
            Assert.Empty(app.BlockedFileExtensions);
            Assert.Equal(3, app.WebConfigModifications.Count);
            // no debug compilation, page tracing or detailed errors for remote visitors
            Assert.All(app.WebConfigModifications, m => Assert.Contains(m.Value, new[] { "false", "RemoteOnly" }));
            Assert.Contains(app.AlternateUrls, u => u.UrlZone == SPUrlZone.Intranet && u.IncomingUrl == "https://" + Environment.MachineName + ":38080");
            // Two Internet-zone URLs are expected here: one http and one https for the domain.
            Assert.Equal(2, app.AlternateUrls.Count(u => u.UrlZone == SPUrlZone.Internet));

            // without a domain name the Internet-zone URLs go; with one they come back
            File.Delete(DomainFile);
            // The mapping is read from domain.txt again, so deleting the file removes the
            // Internet-zone URLs.
            new AlternateAccessMappingManager().UpdateMapping();
            Assert.DoesNotContain(app.AlternateUrls, u => u.UrlZone == SPUrlZone.Internet);
            File.WriteAllText(DomainFile, "http://other.example/");
            new AlternateAccessMappingManager().UpdateMapping();
            Assert.Equal(new[] { "http://other.example:38080", "https://other.example:38080" },
               app.AlternateUrls.Where(u => u.UrlZone == SPUrlZone.Internet).Select(u => u.IncomingUrl).OrderBy(u => u));

            // a solution is deployed again in place of the earlier one
            website.DeploySolutionToUmbrellaWebsite(new FileInfo(Constants.UmbrellaSharePointSolution));
            // Deploying again replaces the earlier solution instead of adding a second one.
            Assert.Single(app.DeployedSolutions, s => s.Name == Constants.UmbrellaSharePointSolution);
            Assert.Throws<ArgumentException>(() => website.DeploySolutionToUmbrellaWebsite(new FileInfo("missing.wsp")));
         }
         finally { File.Delete(DomainFile); }
      }

      [Fact]
      public void SiteCollectionAndWebApplicationArgumentsAreChecked()
      {
         var website = new WebsiteManager();
         Assert.Throws<ArgumentNullException>(() => website.CreateSiteCollection(null, "STS#0", 1033, "t", null));
         Assert.Throws<ArgumentNullException>(() => website.CreateNewWebApplication(null));
         // A negative LCID is rejected before anything is created.
         Assert.Throws<ArgumentException>(() => website.CreateUmbrellaWebsite(-1));
         // Creating a web application needs the service account to exist.
         EnsureServiceAccount();
         SPWebApplication created = website.CreateNewWebApplication(new Uri("http://localhost:38099"));
         // Lookup of a URL below the root returns the same web application instance.
         Assert.Same(created, SPWebApplication.Lookup(new Uri("http://localhost:38099/sites/x")));
         Assert.Throws<ArgumentException>(() => website.CreateSiteCollection(created, "", 1033, "t", null));
         Assert.Throws<ArgumentException>(() => website.CreateSiteCollection(created, "STS#0", -1, "t", null));
         Assert.Throws<ArgumentException>(() => website.CreateSiteCollection(created, "STS#0", 1033, "", null));
      }

      [Fact]
      public void IisResetFailuresOtherThanBusyReachTheCaller()
      {
         // The default iisreset succeeds, so no exception is expected.
         new WebsiteManager().RestartIIS();
         string dir = Path.Combine(Standins.Root, "failing-iisreset");
         Directory.CreateDirectory(dir);
         // Exit code 2 is a failure other than busy, so it must reach the caller with its exit
         // code.
         File.WriteAllText(Path.Combine(dir, "iisreset"), "#!/bin/sh\nexit 2\n");
         new RunProcessLogged("chmod", "+x " + Path.Combine(dir, "iisreset"), null).Run();
         string path = Environment.GetEnvironmentVariable("PATH");
         // Putting the directory first makes this script shadow the default iisreset. PATH is
         // restored in finally.
         Environment.SetEnvironmentVariable("PATH", dir + Path.PathSeparator + path);
         try { Assert.Equal(2, Assert.Throws<ProcessFailedException>(() => new WebsiteManager().RestartIIS()).ExitCode); }
         finally { Environment.SetEnvironmentVariable("PATH", path); }
      }

      [Fact]
      public void FarmDatabaseAndPsConfig()
      {
         var mapping = new AlternateAccessMappingManager();
         mapping.CheckIsAdministrator();
         Assert.Equal(UmbrellaVersion.SharePointVersionBuild, mapping.SharePointVersion.Revision);
         var db = new DatabaseManager();
         Assert.Equal(Environment.MachineName + @"\Microsoft##SSEE", db.SqlServerName);
         var cs = new System.Data.SqlClient.SqlConnectionStringBuilder(db.ConnectionString);
         Assert.Equal(db.SqlServerName, cs.DataSource);
         Assert.True(cs.IntegratedSecurity);
         // The connection string uses integrated security and a 30 second timeout.
         Assert.Equal(30, cs.ConnectTimeout);
         new RunPsConfig("-cmd secureresources").Run();
      }

      [Fact]
      public void InstallationManagerTellsWhatIsInstalledAndKeepsTheReleaseId()
      {
         var manager = new InstallationManager();
         string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{" + Constants.SqlServerEmbeddedEditionProductCode + "}";
         // Passing false makes the delete a no-op when the key is missing.
         Registry.LocalMachine.DeleteSubKeyTree(key, false);
         Assert.False(manager.IsSSEEInstalled);
         Registry.LocalMachine.CreateSubKey(key).Dispose();
         Assert.True(manager.IsSSEEInstalled);
         Registry.LocalMachine.DeleteSubKeyTree(key, false);

         using (var umbrella = UmbrellaRegistry.OpenKey()) umbrella.DeleteValue("InstallationReleaseId", false);
         // A missing value reads as release id 0.
         Assert.Equal(0, manager.InstallationReleaseId);
         manager.SetInstallationReleaseId();
         Assert.Equal(UmbrellaVersion.VersionId, manager.InstallationReleaseId);

         Assert.Equal(Path.Combine(ApplicationFolders.Instance.NonDuplicatedDir.FullName, "SharePointSetup"), manager.InstallationTempDir.FullName);
         manager.InstallationTempDir.CreateSubdirectory("1033");
         manager.CleanupInstallationTempDir();
         Assert.False(manager.InstallationTempDir.Exists);
         // A second cleanup, with the directory already gone, must not throw.
         manager.CleanupInstallationTempDir();
      }

      [Fact]
      public void PackageListGivesFilesLanguagesAndTheirFolders()
      {
         // The package list is taken from a relative path.
         Umbrella.SharePoint.Properties.Settings.Default["InstallationPackageListPath"] = "Server/SharePointPackages.xml";
         var packages = new InstallationPackagesManager();
         var files = packages.GetInstallationFileList().ToList();
         var languages = packages.GetLanguageList().ToList();
         Assert.Equal(new[] { 1031, 1033 }, files.Select(f => f.LanguageLCID).OrderBy(l => l));
         Assert.Equal(new[] { "de", "en" }, languages.Select(l => l.ISO).OrderBy(l => l));
         var german = files.Single(f => f.LanguageLCID == 1031);
         Assert.Equal("wss30-1031.zip", german.GetZipFilename());
         string temp = new InstallationManager().InstallationTempDir.FullName;
         Assert.Equal(Path.Combine(temp, "1031"), packages.GetExtractionDirectory(german).FullName);
         // The core packages are extracted to the 1033 folder.
         Assert.Equal(Path.Combine(temp, "1033"), packages.GetCoreExtractionDirectory().FullName);
      }
   }
}
