/*
 * Runs a SharePoint setup package as one installation wizard step. The constructor fixes a display
 * title and a weight from the package language, and PerformInstall launches the package's
 * setup.exe with a config file argument through a logged process run.
 */
#region
using System;
using System.IO;
using Instances.Contracts;
using Umbrella.SharePoint;
#endregion 
namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation {
    class InstallStepSharePointSetup : IInstallStep {
        #region fields
        private InstallationPackagesManager _ipm = new InstallationPackagesManager();
        private SharePointInstallationFile _ip;
        private string _title;
        private int _weight;
        #endregion
        #region .ctors
        public InstallStepSharePointSetup(SharePointInstallationFile ip, string ipTitle) {
            // Only the title is validated; ip is dereferenced below without a check.
            if (string.IsNullOrEmpty(ipTitle))
                throw new ArgumentException("null or empty", "ipTitle");
            _ip = ip;
            Title = string.Format(Resources.txtInstallingSharePoint, ipTitle);
            // A package with LCID 0x409 gets weight 310, and any other LCID gets 80.
            Weight = 0x409 == ip.LanguageLCID ? 310 : 80;
        }
        #endregion
        #region IInstallStep
        public string Title {
            get { return _title; }
            private set { _title = value; }
        }
        public int Weight {
            get { return _weight; }
            private set { _weight = value; }
        }
        public void PerformInstall() {
            var installationDirectory = this._ipm.GetExtractionDirectory(this._ip).FullName;
            // The extraction directory gives both setup.exe's location and the working directory,
            // while config.xml comes from a fixed folder.
            var process = new RunProcessLogged(Path.Combine(installationDirectory,"setup.exe" ),"/config \"" +Path.Combine("D:\\folders\\{f13fd7c7-cb8f-4959-aa4d-89204d65e3ad}\\SharePointSetup", "config.xml") + "\"" ,installationDirectory);
            process.Run();
        }
        #endregion
    }
}
