using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Instances.Contracts;
using Microsoft.HomeServer.Controls;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    /// <summary>
    /// Shows when the service last checked for updates and whether a newer version exists, with a
    /// link that searches now and, where one exists, a link to the newer release.
    /// </summary>
    public class UpdateStatus : SettingsControlBase
    {
        private readonly PictureBox statusImage = new PictureBox { Location = new Point(16, 26), Size = new Size(24, 24), SizeMode = PictureBoxSizeMode.StretchImage };
        private readonly Label statusLabel = new Label { Name = "updateStatusLabel", Location = new Point(46, 26), Size = new Size(295, 54) };
        private readonly LinkLabel searchNowLink = new LinkLabel { Name = "searchNowLink", Location = new Point(46, 84), AutoSize = true, Text = "Search for updates now" };
        private readonly LinkLabel openReleaseLink = new LinkLabel { Name = "openReleaseLink", Location = new Point(190, 84), AutoSize = true, Text = "Download", Visible = false };
        private readonly BackgroundWorker searchBgWorker = new BackgroundWorker();

        public UpdateStatus(UmbrellaSettingsTab tab) : base(tab)
        {
            Size = lineBox.Size = new Size(355, 110);
            lineBox.Title = "Updates";
            lineBox.Controls.AddRange(new Control[] { statusImage, statusLabel, searchNowLink, openReleaseLink });
            new ToolTip().SetToolTip(openReleaseLink, Properties.Resources.txtUpdateAvailableButtonTooltip);
            searchNowLink.LinkClicked += (s, e) => SearchNow();
            openReleaseLink.LinkClicked += (s, e) => _tab.Services.OpenUrl(Convert.ToString(openReleaseLink.Tag));
            searchBgWorker.DoWork += (s, e) => _singletonService.Channel.CheckNewerVersionNow();
            searchBgWorker.RunWorkerCompleted += searchBgWorker_RunWorkerCompleted;
            Load += (s, e) => ShowStatus();
        }

        private void SearchNow()
        {
            searchNowLink.Enabled = false;
            statusImage.Image = Properties.Resources.imgProgressAnim;
            statusLabel.Text = Properties.Resources.txtLoading;
            searchBgWorker.RunWorkerAsync();
        }

        private void searchBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (IsDisposed) return;
            searchNowLink.Enabled = true;
            if (e.Error != null)
            {
                _log.Error("Failed to search for updates", e.Error);
                QMessageBox.Show(e.Error.Message, Properties.Resources.txtManualUpdateSearchFailed, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            ShowStatus();
        }

        /// <summary>
        /// Shows the service's last check and newer version.
        /// </summary>
        private void ShowStatus()
        {
            DateTime lastCheck = _singletonService.Channel.GetLastUpdateCheck();
            ReleaseInfo newer = _singletonService.Channel.GetNewerVersion();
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
                openReleaseLink.Tag = newer.ReleaseUrl;
            }
        }
    }
}
