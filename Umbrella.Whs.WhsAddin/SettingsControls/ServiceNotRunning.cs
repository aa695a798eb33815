/*
 * Panel shown when the singleton Windows service is not running. It tries to start the service as
 * soon as it loads, and again whenever the Start Service link is clicked. StartWindowsService puts
 * the UI into a busy state and runs the work on a BackgroundWorker. DoWork checks the service
 * status and starts the service only when it is stopped. RunWorkerCompleted reads the status again
 * on the UI thread. It then either moves the tab to ConnectingToSharePoint or shows the
 * not-installed or stopped state, and re-enables the link only for the stopped state.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using log4net;
using Microsoft.HomeServer.Controls;
using Umbrella.Whs.WhsAddin.Properties;
using Umbrella.Whs.SingletonService;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    public partial class ServiceNotRunning : SettingsControlBase
    {
        public ServiceNotRunning(UmbrellaSettingsTab tab) : base(tab)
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

        private void startServiceLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            StartWindowsService();
        }

        private void startServiceBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                using (new UserRecognizeWait(false))
                {
                    switch (_singletonService.IsWindowsServiceRunning())
                    {
                        case SingletonServiceFactory.ServiceStatus.NotInstalled:
                            // A missing service cannot be started, so DoWork simply ends. The
                            // completed handler then reads the status again and shows the
                            // not-installed message.
                            return;
                        case SingletonServiceFactory.ServiceStatus.Running:
                            break;
                        case SingletonServiceFactory.ServiceStatus.Stopped:
                            _singletonService.StartWindowsService();
                            break;
                        default:
                            // This guards against a status value the switch does not know. The
                            // catch below logs it and shows it like any other start failure.
                            throw new Exception("unknown value");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the try block are handled here, so they never reach
                // RunWorkerCompleted as e.Error. The completed handler always goes on to its own
                // status check.
                _log.Error("Failed to start Codename 'Umbrella' service", ex);
                QMessageBox.Show(ex.Message, Resources.txtServiceStartFailed,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void startServiceBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The status is queried again rather than passed back from DoWork. This way the UI
            // reflects the service state after the attempt, whether the start succeeded, failed or
            // was skipped.
            switch (_singletonService.IsWindowsServiceRunning())
            {
                case SingletonServiceFactory.ServiceStatus.Running:
                    _tab.SetState(UmbrellaSettingsTab.SettingsState.ConnectingToSharePoint);
                    break;
                case SingletonServiceFactory.ServiceStatus.NotInstalled:
                    statusImage.Image = Resources.imgError;
                    serviceStatusLabel.Text = Resources.txtServiceStatusNotInstalled;
                    startServiceLink.Visible = false;
                    startServiceLink.Enabled = false;

                    break;
                case SingletonServiceFactory.ServiceStatus.Stopped:
                    statusImage.Image = Resources.imgError;
                    serviceStatusLabel.Text = Resources.txtServiceStatusStopped;
                    startServiceLink.Visible = true;
                    startServiceLink.Enabled = true;
                    break;
                default:
                    throw new Exception("unknown value");
            }
        }

        private void StartWindowsService()
        {
            if (_log.IsDebugEnabled) _log.Debug("Starting Codename 'Umbrella' singleton service...");

            statusImage.Image = Resources.imgProgressAnim;
            // Disabling the link keeps a second click from calling RunWorkerAsync while the worker
            // is still busy, which BackgroundWorker rejects with an InvalidOperationException.
            startServiceLink.Enabled = false;
            serviceStatusLabel.Text = Resources.txtServiceStatusStarting;
            startServiceBgWorker.RunWorkerAsync();
        }

        private void ServiceNotRunning_Load(object sender, EventArgs e)
        {
            // Starting from Load means the panel attempts to start the service as soon as it is
            // shown, without waiting for a click.
            StartWindowsService();
        }
    }
}
