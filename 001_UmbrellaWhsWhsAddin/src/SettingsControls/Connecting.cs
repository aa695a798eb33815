using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Umbrella.SharePoint;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    /// <summary>
    /// Shows that the tab is connecting to SharePoint, decides in the background which state
    /// SharePoint is in and moves the tab on to it.
    /// </summary>
    public class Connecting : SettingsControlBase
    {
        private readonly Label statusLabel = new Label { Name = "statusLabel", Location = new Point(46, 30), Size = new Size(295, 30) };
        private readonly BackgroundWorker decideBgWorker = new BackgroundWorker();

        public Connecting(UmbrellaSettingsTab tab) : base(tab)
        {
            Size = lineBox.Size = new Size(355, 80);
            lineBox.Title = "SharePoint";
            lineBox.Controls.Add(new PictureBox { Image = Properties.Resources.imgProgressAnim, Location = new Point(16, 30), Size = new Size(24, 24), SizeMode = PictureBoxSizeMode.StretchImage });
            lineBox.Controls.Add(statusLabel);
            statusLabel.Text = Properties.Resources.txtLoading;
            decideBgWorker.DoWork += (s, e) => e.Result = DecideState(new InstallationManager(), Properties.Settings.Default.DebugForceSharePointNotUmbrellaMode);
            decideBgWorker.RunWorkerCompleted += decideBgWorker_RunWorkerCompleted;
            Load += (s, e) => decideBgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// SharePoint not installed, installed without Umbrella's release id (or forced by the
        /// debug setting) and installed by Umbrella give the tab's three SharePoint states.
        /// </summary>
        public static UmbrellaSettingsTab.SettingsState DecideState(InstallationManager installation, bool forceNotUmbrella)
        {
            if (!installation.IsSharePointInstalled)
                return UmbrellaSettingsTab.SettingsState.SharePointNotInstalled;
            if (forceNotUmbrella || installation.InstallationReleaseId <= 0)
                return UmbrellaSettingsTab.SettingsState.SharePointNotUmbrella;
            return UmbrellaSettingsTab.SettingsState.Ready;
        }

        private void decideBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (IsDisposed) return;
            if (e.Error != null)
            {
                _log.Error("Failed to connect to SharePoint", e.Error);
                statusLabel.Text = e.Error.Message;
                return;
            }
            _tab.SetState((UmbrellaSettingsTab.SettingsState)e.Result);
        }
    }
}
