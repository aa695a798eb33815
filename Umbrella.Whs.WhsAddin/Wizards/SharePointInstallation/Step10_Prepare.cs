/*
 * First page of the SharePoint installation wizard. Once StartRealWork is called, a
 * BackgroundWorker checks for a newer version and loads the installation file and language lists
 * into the parent wizard. It then clears and recreates the installation temp folder, reporting
 * each stage to the progress bar and status line. Between stages the worker checks for
 * cancellation, which the Cancel button requests after the user confirms. The completed handler
 * then either moves on to Step20_SelectLanguagePacks or, on error or cancellation, tells the user
 * and closes the wizard.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using Instances.Contracts;
using Umbrella.Whs.WhsAddin.Controls;
using log4net;
using Microsoft.HomeServer.Controls;
using Umbrella.SharePoint;
using Umbrella.Whs.SingletonService;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
    /// <summary>
    /// Wizard "1st page"
    /// </summary>
    partial class Step10_Prepare : WizardPageClientBannerTop
    {
        private readonly ILog _log = LogManager.GetLogger(typeof(Step10_Prepare));
        /// <summary>
        /// Provides the service Channel used for the version check.
        /// </summary>
        private SingletonServiceFactory _service = new SingletonServiceFactory();

        public Step10_Prepare()
        {
            InitializeComponent();
        }

        private void Step10_Prepare_Load(object sender, EventArgs e)
        {
            // Load only resets the display; the work itself waits for StartRealWork, so merely
            // showing the page starts nothing.
            filledBar.Percentage = 0;
            statusLabel.Text = Resources.txtPreparing;
        }

        public override void StartRealWork()
        {
            base.StartRealWork();
            // RunWorkerAsync throws if the worker is already running, so StartRealWork must not be
            // called again before the current run completes.
            loadBgWorker.RunWorkerAsync();
        }

        private void loadBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                _log.Error("Failed to prepare installation", e.Error);
                filledBar.Percentage = 0;
                statusLabel.Text = Resources.txtFailed;
                QMessageBox.Show(e.Error.Message, Resources.txtInstallFailedTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // An error first gets its own failure box and then falls through to the shared abort
            // box. A failed run therefore shows two messages before the wizard closes, while a
            // cancelled run shows only the abort message.
            if (e.Error != null || e.Cancelled)
            {
                QMessageBox.Show(Resources.txtInstallAbortedText, Resources.txtInstallAbortedTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                InstallationWizard.Close();
            }
            else
                SetCurrentPage<Step20_SelectLanguagePacks>();
        }

        private SharePointInstallationWizard InstallationWizard
        {
            // The cast assumes the page is hosted by a SharePointInstallationWizard; any other
            // parent raises InvalidCastException on first use.
            get { return (SharePointInstallationWizard) ParentWizard; }
        }

        private void loadBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // check version
                if (loadBgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // The percentages 5, 20, 50, 70 and 100 are fixed milestones. The status text
                // travels as UserState, which ProgressChanged casts back to string.
                loadBgWorker.ReportProgress(5, Resources.txtCheckingForUpdates);
                // Any exception from the version check fails the whole preparation, because the
                // catch below only logs and rethrows.
                ReleaseInfo releaseInfo = _service.Channel.CheckNewerVersionNow();

                // gather sharepoint installation packages
                if (loadBgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                InstallationPackagesManager manager = new InstallationPackagesManager();
                loadBgWorker.ReportProgress(20, Resources.txtGatherInstallationPackages);
                IEnumerable<SharePointInstallationFile> defs =
                    manager.GetInstallationFileList();
                // The enumerables are copied into new List instances before being stored on the
                // wizard, so later pages get materialised lists.
                InstallationWizard.InstallationFiles = new List<SharePointInstallationFile>(defs);

                // gather available languages
                if (loadBgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                loadBgWorker.ReportProgress(50, Resources.txtGatherLanguages);
                IEnumerable<SharePointLanguage> langs =
                    manager.GetLanguageList();
                InstallationWizard.Languages = new List<SharePointLanguage>(langs);

                // clean installation temp folder
                if (loadBgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                InstallationManager inst = new InstallationManager();
                loadBgWorker.ReportProgress(70, Resources.txtCleaningUpTemporaryFiles);
                inst.CleanupInstallationTempDir();

                // create temp folder
                DirectoryInfo tempDir = InstallationWizard.InstallationTempDir;
                // Cleanup runs before Create, so the folder is cleared of earlier content and then
                // exists for later steps. There is no cancellation check between the two calls.
                tempDir.Create();

                // done
                if (loadBgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                loadBgWorker.ReportProgress(100, Resources.txtDone);
            }
            catch (Exception ex)
            {
                _log.Error("Failed to prepare SharePoint installation wizard", ex);
                // Rethrowing lets BackgroundWorker hand the exception to RunWorkerCompleted as
                // e.Error, where it is shown and the wizard is closed.
                throw;
            }
        }

        private void loadBgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // This runs on the UI thread when the worker was started from it, so updating the
            // controls directly is permitted here.
            statusLabel.Text = (string) e.UserState;
            filledBar.Percentage = e.ProgressPercentage;
        }

        private void Step10_Prepare_CancelButtonClick(object sender, EventArgs e)
        {
            if (QMessageBox.Show(Resources.txtCancelVerifyText, Resources.txtCancelVerifyTitle,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Disabling Cancel stops the question from being asked twice. CancelAsync only
                // sets CancellationPending, so a stage already in progress finishes and the worker
                // stops at its next check.
                CancelButtonEnabled = false;
                loadBgWorker.CancelAsync();
            }
        }
    }
}
