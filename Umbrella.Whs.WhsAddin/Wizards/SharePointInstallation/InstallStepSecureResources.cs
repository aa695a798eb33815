/*
 * Install step that runs psconfig with the secureresources command; its Weight of 2 is small
 * beside 40 for Central Admin and 200 for the website.
 */
using Umbrella.SharePoint;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
    class InstallStepSecureResources : IInstallStep
    {
        public string Title
        {
            get { return Resources.txtSecuringResources; }
        }

        public int Weight
        {
            get { return 2; }
        }

        public void PerformInstall()
        {
            RunPsConfig psconfig = new RunPsConfig("-cmd secureresources");
            psconfig.Run();
        }
    }
}
