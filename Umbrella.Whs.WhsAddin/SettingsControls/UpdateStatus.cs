using System;
using System.ComponentModel;
using System.Windows.Forms;
using Instances.Contracts;
using Microsoft.HomeServer.Controls;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    /// <summary>
    /// Shows when the service last checked for updates and whether a newer version exists, with a
    /// link that searches now and, where one exists, a link to the newer release.
    /// </summary>
    public partial class UpdateStatus : SettingsControlBase
    {
        public UpdateStatus(UmbrellaSettingsTab tab) : base(tab)
        {
            if (_log.IsDebugEnabled) _log.Debug("Initialization start");
            try
            {
                InitializeComponent();
                toolTip.SetToolTip(openReleaseLink, Properties.Resources.txtUpdateAvailableButtonTooltip);

                if (_log.IsDebugEnabled) _log.Debug("Initialization done");
            }
            catch (Exception ex)
            {
                _log.Fatal("Failed to initialize", ex);
                throw;
            }
        }

        /// <summary>
        /// The status comes from the service each time the control loads.
        /// </summary>
        private void UpdateStatus_Load(object sender, EventArgs e)
        {
            ShowStatus();
        }

        private void openReleaseLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            _tab.Services.OpenUrl(Convert.ToString(openReleaseLink.Tag));
        }

        /// <summary>
        /// This runs on a worker thread and touches no controls. An exception thrown here reaches
        /// searchBgWorker_RunWorkerCompleted as e.Error.
        /// </summary>
        private void searchBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _singletonService.Channel.CheckNewerVersionNow();
        }

        private void searchNowLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link stays disabled until the search completes. Clicking again would call
            // RunWorkerAsync on a busy worker, which throws.
            searchNowLink.Enabled = false;
            statusImage.Image = Properties.Resources.imgProgressAnim;
            statusLabel.Text = Properties.Resources.txtLoading;
            searchBgWorker.RunWorkerAsync();
        }

        private void searchBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The control can be disposed before the search finishes, and then nothing on it is
            // touched.
            if (IsDisposed) return;
            searchNowLink.Enabled = true;
            if (e.Error != null)
            {
                _log.Error("Failed to search for updates", e.Error);
                QMessageBox.Show(e.Error.Message, Properties.Resources.txtManualUpdateSearchFailed, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The status is reloaded even after a failure, so the label leaves the loading text.
            ShowStatus();
        }

        /// <summary>
        /// Shows the service's last check and newer version.
        /// </summary>
        private void ShowStatus()
        {
            // DateTime.MinValue means no check has run yet. That case wins even when a newer
            // version is reported.
            DateTime lastCheck = _singletonService.Channel.GetLastUpdateCheck();
            ReleaseInfo newer = _singletonService.Channel.GetNewerVersion();
            // The download link is visible exactly when a newer release exists.
            openReleaseLink.Visible = newer != null;
            if (lastCheck == DateTime.MinValue)
            {
                statusImage.Image = CommonImages.StatusAtRisk24;
                statusLabel.Text = Properties.Resources.txtUpdateAvailableNeverChecked;
            }
            else if (newer == null)
            {
                statusImage.Image = CommonImages.StatusHealthy24;
                statusLabel.Text = Properties.Resources.txtUpdateAvailableNoMsg + " (" + lastCheck + ")";
            }
            else
            {
                statusImage.Image = CommonImages.StatusAtRisk24;
                statusLabel.Text = Properties.Resources.txtUpdateAvailableYesMsg + " (" + newer.VersionString + ")";
                // Tag is set only in this branch. In the other branches the link is hidden, so an
                // old Tag cannot be opened.
                openReleaseLink.Tag = newer.ReleaseUrl;
            }
        }
    }
}
