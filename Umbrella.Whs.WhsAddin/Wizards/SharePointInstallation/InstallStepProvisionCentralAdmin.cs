/*
 * Install step that provisions SharePoint Central Administration by running psconfig with the
 * adminvs command on port 48080, using NTLM as the only Windows authentication provider.
 */
using Umbrella.SharePoint;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
    class InstallStepProvisionCentralAdmin : IInstallStep
    {
        public string Title
        {
            get { return Resources.txtProvisoningCentralAdmin; }
        }

        public int Weight
        {
            get { return 40; }
        }


        public void PerformInstall()
        {
            var psconfig =
                new RunPsConfig(string.Format("-cmd adminvs -provision -port {0} -windowsauthprovider onlyusentlm", 48080));
            psconfig.Run();
        }
    }
}
