/*
 * Shows whether error reports may be uploaded and, while submission is enabled, how many are
 * queued or already sent. On load and after every settings commit it asks the singleton service
 * whether submission is enabled. If it is, the status is shown and then refreshed every five
 * seconds by a timer. If it is not, the timer stops and a critical icon and a "disabled" text are
 * shown. Ticking the checkbox needs a confirmation; the change goes only into the tab's pending
 * settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using log4net;
using Umbrella.SharePoint;

using Microsoft.HomeServer.Controls;

using Umbrella.Whs.SingletonService;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    public partial class ErrorReporting : SettingsControlBase
    {
        /// <summary>
        /// Container that owns the update timer, so disposing the control also disposes the timer.
        /// </summary>
        private IContainer components = null;

        #region Initialization

        public ErrorReporting(UmbrellaSettingsTab tab)
            : base(tab)
        {
            if (_log.IsDebugEnabled) _log.Debug("Initialization start");
            try {
                InitializeComponent();
                statusLabel.Text = Properties.Resources.txtLoading;
                // Each committed settings change re-runs the enabled check, so the view follows an
                // applied change.
                _tab.OnSettingsCommitted += new UmbrellaSettingsTab.OnSettingsCommittedDelegate(OnSettingsCommitted);
                // Removing the handler on dispose keeps the tab from calling into a disposed
                // control after the next commit.
                Disposed += (s, e) => _tab.OnSettingsCommitted -= OnSettingsCommitted;

                if (_log.IsDebugEnabled) _log.Debug("Initialization done");
            } catch (Exception ex) {
                _log.Fatal("Failed to initialize", ex);
                throw;
            }
        }

        private void OnSettingsCommitted(UmbrellaSettingsTab.SettingsCache cache) {
            UpdateSubmittingAllowed();
        }

        private void ErrorReporting_Load(object sender, EventArgs e) {
            if (_log.IsDebugEnabled) _log.Debug("Loading start");
            try {
                // Setting Checked raises CheckedChanged, but the value now equals the stored
                // setting, so that handler returns without asking for confirmation.
                allowSubmitting.Checked = (_tab.Settings.EnableErrorReporting);
                UpdateSubmittingAllowed();
                if (_log.IsDebugEnabled) _log.Debug("Loading done");
            } catch (Exception ex) {
                _log.Fatal("Loading failed", ex);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// The service's answer decides the mode: enabled starts the five-second polling, disabled
        /// stops it and shows a fixed status.
        /// </summary>
        private void UpdateSubmittingAllowed() {
            if (_singletonService.Channel.IsErrorReportsSubmissionEnabled()) {
                UpdateErrorReportingStatus();
                updateTimer.Enabled = true;
            } else {
                statusImage.Image = CommonImages.StatusCritical24;
                updateTimer.Enabled = false;
                var status = _singletonService.Channel.GetErrorReportingStatus();
                // The disabled text still gets the same three values (unsubmitted, submitted,
                // progress) as the other status texts.
                statusLabel.Text = string.Format(Properties.Resources.txtErrorReportingStatusDisabled, status.Unsubmitted, status.Submitted, status.Progress);
            }
        }

        /// <summary>
        /// Picks one of three icon and text pairs. An active submission wins; otherwise any
        /// unsubmitted report gives "at risk", and zero gives "healthy". Example: IsSubmitting
        /// false with Unsubmitted 3 shows the at-risk icon.
        /// </summary>
        private void UpdateErrorReportingStatus() {
            try {
                try {
                    var erStatus = _singletonService.Channel.GetErrorReportingStatus();

                    if (erStatus.IsSubmitting) {
                        statusImage.Image = Properties.Resources.imgProgressAnim;
                        statusLabel.Text = string.Format(Properties.Resources.txtErrorReportingStatusSubmitting, erStatus.Unsubmitted, erStatus.Submitted, erStatus.Progress);
                    } else {
                        if (erStatus.Unsubmitted > 0) {
                            statusImage.Image = CommonImages.StatusAtRisk24;
                            statusLabel.Text = string.Format(Properties.Resources.txtErrorReportingStatusUnsubmitted, erStatus.Unsubmitted, erStatus.Submitted, erStatus.Progress);
                        } else {
                            statusImage.Image = CommonImages.StatusHealthy24;
                            statusLabel.Text = string.Format(Properties.Resources.txtErrorReportingStatusIdle, erStatus.Unsubmitted, erStatus.Submitted, erStatus.Progress);
                        }
                    }
                } catch (Exception ex) {
                    // The error is logged and swallowed, so a failed query only leaves the old
                    // status shown and the next tick tries again.
                    _log.Error("Failed to update error reporting status", ex);
                }
            } finally {
                ResumeLayout();
            }
        }

        private void updateTimer_Tick(object sender, EventArgs e) {
            // Polling is skipped while the Windows service is not running, so no channel call is
            // made then.
            if (_singletonService.IsWindowsServiceRunning() != SingletonServiceFactory.ServiceStatus.Running)
                return;

            UpdateErrorReportingStatus();
        }

        private void allowSubmitting_CheckedChanged(object sender, EventArgs e) {
            try {
                //Don't do anything if there is no change
                if (allowSubmitting.Checked == _tab.Settings.EnableErrorReporting) return;

                // Only switching on needs confirmation; switching off is stored at once.
                if (allowSubmitting.Checked == true) {
                    if (QMessageBox.Show(Properties.Resources.txtErrorReportingActivateMBText, Properties.Resources.txtErrorReportingActivateMBTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) {
                        //Canceled
                        allowSubmitting.Checked = false;
                        // Unticking here fires this handler again, which returns at the no-change
                        // check because the setting is still false.
                        return;
                    }
                }

                _tab.Settings.EnableErrorReporting = allowSubmitting.Checked;
                // The value is only staged in the tab's settings; the status view refreshes once
                // the tab commits it.
                _tab.Services.EnableSettingsApply();
            } catch (Exception ex) {
                _log.Error("Failed to change allowance for error reporting", ex);
                // The failure is both logged and shown, and the stored setting stays as it was.
                QMessageBox.Show(ex.Message, Properties.Resources.txtErrorReportingChangeFailed, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

    }
}
