/*
 * Install step whose only action is to call SetInstallationReleaseId on a new InstallationManager.
 * Its weight of 1 is small beside the 180 of the configuration-database step.
 */
using Umbrella.SharePoint;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
    internal class InstallStepFinalize : IInstallStep
    {
        #region IInstallStep Members

        public string Title
        {
            get { return Resources.txtFinalizing; }
        }

        public int Weight
        {
            get { return 1; }
        }

        public void PerformInstall()
        {
            var installationManager = new InstallationManager();
            installationManager.SetInstallationReleaseId();
        }

        #endregion
    }
}
