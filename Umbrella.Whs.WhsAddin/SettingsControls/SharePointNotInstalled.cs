using System;
using System.Windows.Forms;
using Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    /// <summary>
    /// Says that SharePoint is not installed and opens the SharePoint installation wizard; when the
    /// wizard closes, the tab connects again.
    /// </summary>
    public partial class SharePointNotInstalled : SettingsControlBase
    {
        public SharePointNotInstalled(UmbrellaSettingsTab tab) : base(tab)
        {
            if (_log.IsDebugEnabled) _log.Debug("Initialization start");
            try
            {
                InitializeComponent();

                if (_log.IsDebugEnabled) _log.Debug("Initialization done");
            }
            catch (Exception ex)
            {
                _log.Fatal("Failed to initialize", ex);
                throw;
            }
        }

        private void installSharePointLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (var wizard = new SharePointInstallationWizard())
                wizard.ShowDialog(this);
            _tab.SetState(UmbrellaSettingsTab.SettingsState.ConnectingToSharePoint);
        }
    }
}
