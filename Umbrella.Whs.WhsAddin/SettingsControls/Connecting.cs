using System;
using System.ComponentModel;
using Umbrella.SharePoint;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    /// <summary>
    /// Shows that the tab is connecting to SharePoint, decides in the background which state
    /// SharePoint is in and moves the tab on to it.
    /// </summary>
    public partial class Connecting : SettingsControlBase
    {
        public Connecting(UmbrellaSettingsTab tab) : base(tab)
        {
            if (_log.IsDebugEnabled) _log.Debug("Initialization start");
            try
            {
                InitializeComponent();
                statusLabel.Text = Properties.Resources.txtLoading;

                if (_log.IsDebugEnabled) _log.Debug("Initialization done");
            }
            catch (Exception ex)
            {
                _log.Fatal("Failed to initialize", ex);
                throw;
            }
        }

        private void Connecting_Load(object sender, EventArgs e)
        {
            decideBgWorker.RunWorkerAsync();
        }

        private void decideBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = DecideState(new InstallationManager(), Properties.Settings.Default.DebugForceSharePointNotUmbrellaMode);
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
