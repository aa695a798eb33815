using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.HomeServer.Controls;
using Umbrella.SharePoint;
using Umbrella.Whs.WhsAddin.Controls;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
    /// <summary>
    /// The SharePoint installation wizard: prepare, select language packs, download, install. The
    /// pages share the package list, the languages and the user's choice through it.
    /// </summary>
    public class SharePointInstallationWizard : Wizard
    {
        private readonly InstallationManager _instMgr = new InstallationManager();

        public SharePointInstallationWizard()
        {
            Text = Resources.txtWizardTitle;
            // The pages run in this order: prepare, language packs, download, install.
            SetTypes(typeof(WizardPageHost<Step10_Prepare>), typeof(WizardPageHost<Step20_SelectLanguagePacks>),
                     typeof(WizardPageHost<Step30_Download>), typeof(WizardPageHost<Step40_Install>));
            SetCurrentPanel(typeof(WizardPageHost<Step10_Prepare>));
        }

        public IList<SharePointInstallationFile> InstallationFiles { get; set; }

        public IList<SharePointLanguage> Languages { get; set; }

        /// <summary>
        /// Step30_Download downloads these and counts its progress against their number.
        /// </summary>
        public IList<SharePointInstallationFile> SelectedInstallationFiles { get; set; }

        public DirectoryInfo InstallationTempDir
        {
            get { return _instMgr.InstallationTempDir; }
        }

        public string GetTitleForInstallationPackage(SharePointInstallationFile file)
        {
            // First throws when no language has the file's LCID. Languages must therefore be set
            // and cover every package.
            return Languages.First(l => l.LCID == file.LanguageLCID).Title;
        }
    }
}
