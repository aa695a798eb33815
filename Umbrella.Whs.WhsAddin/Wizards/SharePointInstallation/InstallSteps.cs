/*
 * Defines the individual SharePoint installation steps, each implementing IInstallStep with a
 * localized Title, a fixed integer Weight and a PerformInstall method that does the work. The
 * steps silently install SQL Server Embedded Edition and start its service, install features and
 * services through RunPsConfig, create the service account if absent, start search under that
 * account, and delete the installation temp folder. Nearly all external work is done by launching
 * processes, through RunProcessLogged or RunPsConfig.
 */
using System;
using System.IO;
using System.ServiceProcess;
using Umbrella.SharePoint;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
    /// <summary>
    ///   Installs SQL Server Embedded Edition (required as WSS DB server). 
    /// </summary>
    class InstallStepSqlServerEmbeddedEdition : IInstallStep
    {
        /// <summary>
        /// Assigned only by the constructor after its checks, so it is non-null and the folder
        /// existed when the step was built.
        /// </summary>
        DirectoryInfo _spDir;

        public string Title
        {
            get { return Resources.txtInstallingSSEE; }
        }

        public int Weight
        {
            get { return 100; }
        }

        private InstallationManager _instMgr = new InstallationManager();

        public InstallStepSqlServerEmbeddedEdition(DirectoryInfo spCoreInstallerDir)
        {
            // Bad input is rejected at construction time, before any installation work starts.
            if (spCoreInstallerDir == null) throw new ArgumentNullException("spCoreInstallerDir");
            if (!spCoreInstallerDir.Exists) throw new ArgumentException("directory does not exist", "spCoreInstallerDir");
            _spDir = spCoreInstallerDir;
        }
        public void PerformInstall()
        {
            // msiexec gets /i with the quoted package path, /qn for no UI, /norestart, and /lv for
            // a verbose log; quoting keeps paths with spaces intact.
            var proc = new RunProcessLogged("msiexec",
                        "/i \"" + Path.Combine(_spDir.FullName, @"database\SSEE_10.msi") + "\" " +
                        "/qn " +
                        "/norestart " +
                        "/lv \"" + Path.Combine(@"D:\folders\{f13fd7c7-cb8f-4959-aa4d-89204d65e3ad}\SharePointSetup", "SSEE.log") + "\" " +
                        "CALLERID=OCSETUP.EXE");

            // This must finish before the sc call below, because the service it configures is
            // created by this package.
            proc.Run();

            // set service to start automatically
            proc = new RunProcessLogged("sc",
                @"config mssql$microsoft##ssee start= auto");

            // The service name here must match the one given to ServiceController below.
            proc.Run();

            // start service
            using (var svc = new ServiceController(@"mssql$microsoft##ssee"))
            {
                // Start is called only from Stopped, so a running or pending service is left
                // alone; the call does not wait for the service to reach Running.
                if (svc.Status == ServiceControllerStatus.Stopped) svc.Start();
            }

        }

    }
    /// <summary>
    /// Installs all contained WSS features
    /// </summary>
    class InstallStepInstallFeatures : IInstallStep
    {
        public string Title
        {
            get { return Resources.txtInstallingFeatures; }
        }

        public int Weight
        {
            get { return 100; }
        }

        public void PerformInstall()
        {
            var proc = new RunPsConfig("-cmd installfeatures");
            proc.Run();
        }
    }

    /// <summary>
    /// Creates the SharePoint service account unless it exists.
    /// </summary>
    class InstallStepCreateServiceAccount : IInstallStep
    {
        public string Title
        {
            get { return Resources.txtCreatingServiceAccount; }
        }

        public int Weight
        {
            get { return 5; }
        }

        public void PerformInstall()
        {
            // Checking first makes the step repeatable: a second run leaves an existing account
            // unchanged.
            if (!SharePointServiceAccount.Exists())
                SharePointServiceAccount.Create();
        }
    }

    /// <summary>
    /// Installs and registers SharePoint's services on the server.
    /// </summary>
    class InstallStepInstallServices : IInstallStep
    {
        public string Title
        {
            get { return Resources.txtInstallingServices; }
        }

        public int Weight
        {
            get { return 40; }
        }

        public void PerformInstall()
        {
            var proc = new RunPsConfig("-cmd services -install");
            proc.Run();
        }
    }

    /// <summary>
    /// Starts the search service, running as the SharePoint service account.
    /// </summary>
    class InstallStepConfigureSearch : IInstallStep
    {
        public string Title
        {
            get { return Resources.txtConfiguringSearch; }
        }

        public int Weight
        {
            get { return 20; }
        }

        public void PerformInstall()
        {
            // Reads the account that the service-account step makes sure exists, so this step
            // depends on that one.
            var account = SharePointServiceAccount.Load();
            // Both user name and password go through EscapeArgument before being wrapped in double
            // quotes in the command line.
            var proc = new RunProcessLogged(Umbrella.SharePoint.Properties.Settings.Default.StsAdmPath,
                string.Format("-o spsearch -action start -farmserviceaccount \"{0}\" -farmservicepassword \"{1}\"",
                    InstallStepConfigDbAndCentralAdmin.EscapeArgument(account.UserName),
                    InstallStepConfigDbAndCentralAdmin.EscapeArgument(account.Password.ToClrString())));
            proc.Run();
        }
    }

    /// <summary>
    /// Deletes the installation temp folder with the downloaded and unpacked packages.
    /// </summary>
    class InstallStepCleanupTemp : IInstallStep
    {
        public string Title
        {
            get { return Resources.txtCleaningUpTemporaryFiles; }
        }

        public int Weight
        {
            get { return 5; }
        }

        public void PerformInstall()
        {
            // Uses a fresh InstallationManager for each call.
            new InstallationManager().CleanupInstallationTempDir();
        }
    }
}
