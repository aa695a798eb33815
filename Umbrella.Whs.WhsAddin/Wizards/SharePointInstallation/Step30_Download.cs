/*
 * Downloads the selected SharePoint installation zips one after another and unzips each finished
 * one on a background worker, so extraction overlaps the next download. Both stages take work from
 * queues that StartRealWork fills; a finished download feeds the extraction queue, and a finished
 * extraction pulls the next entry. A one-second completion timer moves on to Step40_Install once
 * both stages are idle and both queues are empty. Any failure or a confirmed cancel cancels both
 * stages; a one-second cancel timer then closes the wizard once neither is busy.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;

using log4net;
using Microsoft.HomeServer.Controls;
using Umbrella.Whs.WhsAddin.Controls;
using Instances.Contracts;
using Umbrella.SharePoint;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation {
	partial class Step30_Download : WizardPageClientBannerTop {
		readonly ILog _log = LogManager.GetLogger(typeof(Step30_Download));
		/// <summary>
		/// Supplies the extraction directory for each package.
		/// </summary>
		readonly Umbrella.SharePoint.InstallationPackagesManager _instPackMgr = new Umbrella.SharePoint.InstallationPackagesManager();

		/// <summary>
		/// Gets the parent wizard.
		/// </summary>
		/// <value>The parent wizard.</value>
		SharePointInstallationWizard InstallationWizard {
			get {
				// The cast throws if this page is hosted by any other wizard type.
				return (SharePointInstallationWizard)ParentWizard;
			}
		}

		/// <summary>
		/// A single WebClient means only one download runs at a time; its IsBusy is what the timers
		/// check.
		/// </summary>
		WebClient _webClient = new WebClient();
		/// <summary>
		/// Both queues are created in StartRealWork; the event handlers here expect that to have
		/// run.
		/// </summary>
		System.Collections.Generic.Queue<SharePointInstallationFile> _toDownload;
		System.Collections.Generic.Queue<SharePointInstallationFile> _toExtract;

		public Step30_Download() {
			InitializeComponent();

			_webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressChanged);
			_webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompleted);
		}

		void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e) {
			// UserState is the file passed as the last argument of DownloadFileAsync.
			var file = (SharePointInstallationFile)e.UserState;

			if (e.Error != null) {
				_log.Error("Failed to download file: " + file.ZipDownloadUrl, e.Error);
			}
			// A cancelled or failed download stops the whole job rather than skipping the file.
			if (e.Cancelled || e.Error != null) {
				downloadFilledBar.Percentage = 0;
				downloadStatusLabel.Text = Resources.txtFailed;
				CancelAllOperations();
				return;
			} else {
				_log.Info("Completed downloading file: " + file.ZipDownloadUrl);
				_toExtract.Enqueue(file);
				// This call is a no-op while the worker is busy; the file then waits in the queue
				// until the current extraction completes and pulls it.
				TriggerNextExtraction();
				if (TriggerNextDownload() == false) {
					downloadFilledBar.Percentage = 0;
					downloadStatusLabel.Text = Resources.txtDownloadIdle;
				}
			}
			return;
		}

		void CancelAllOperations() {
			_log.Info("Canceling all operations...");
			// The completion timer is stopped first so an idle moment during cancelling cannot
			// move on to the install step.
			completionObserverTimer.Stop();
			if (extractBgWorker.IsBusy) {
				extractBgWorker.CancelAsync();
			}
			if (_webClient.IsBusy) {
				_webClient.CancelAsync();
			}
			// The cancel calls are asynchronous, so the cancel timer waits for both stages to stop
			// before the wizard closes.
			cancelObserverTimer.Start();
		}

		bool TriggerNextDownload() {
			if (_toDownload.Count < 1) return false;
			var file = _toDownload.Dequeue();
			_log.Info("Start downloading file: " + file.ZipDownloadUrl);

			int totalFiles = InstallationWizard.SelectedInstallationFiles.Count;

			downloadFilledBar.Percentage = 0;
			// The counter is the file's position in the whole list: with 3 files, after the first
			// dequeue 2 remain, giving 3 - 2 = 1 of 3. The size shows "? KB" until progress
			// reports arrive.
			downloadStatusLabel.Text = string.Format(Resources.txtDownloadingFile, InstallationWizard.GetTitleForInstallationPackage(file), totalFiles - _toDownload.Count, totalFiles, "? KB");
			// The zip is saved as InstallationTempDir plus GetZipFilename, the same path the
			// extraction step reads and then deletes.
			_webClient.DownloadFileAsync(new Uri(file.ZipDownloadUrl), Path.Combine(InstallationWizard.InstallationTempDir.FullName, file.GetZipFilename()), file);
			return true;
		}

		bool TriggerNextExtraction() {
			if (_toExtract.Count < 1) return false;
			// A busy worker leaves the file queued; RunWorkerCompleted calls this again when it
			// finishes.
			if (extractBgWorker.IsBusy == true) return false;
			var file = _toExtract.Dequeue();
			_log.Info("Start extracting file: " + file.ZipDownloadUrl);

			extractFilledBar.Percentage = 0;
			extractStatusLabel.Text = string.Format(Resources.txtExtractionProgress, InstallationWizard.GetTitleForInstallationPackage(file));
			extractBgWorker.RunWorkerAsync(file);
			return true;
		}

		void Step30_Download_CancelButtonClick(object sender, EventArgs e) {
			if (QMessageBox.Show(Resources.txtCancelVerifyText, Resources.txtCancelVerifyTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) {
				return;
			}
			// Disabling the button prevents a second confirmation while the cancel is in progress.
			CancelButtonEnabled = false;
			CancelAllOperations();
		}

		void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
			var file = (SharePointInstallationFile)e.UserState;

			downloadFilledBar.Percentage = e.ProgressPercentage;

			int totalFiles = InstallationWizard.SelectedInstallationFiles.Count;
			// Uses the same position counter as TriggerNextDownload and replaces the "? KB"
			// placeholder with the reported total size.
			downloadStatusLabel.Text = string.Format(Resources.txtDownloadingFile, InstallationWizard.GetTitleForInstallationPackage(file), totalFiles - _toDownload.Count, totalFiles, UmbrellaHelpers.GetNiceFileSize(e.TotalBytesToReceive));
		}

		/// <inheritdoc />
		public override void StartRealWork() {
			base.StartRealWork();

			// OrderByDescending on a bool puts true first, and as a stable sort it keeps the other
			// files in their selected order.
			var toDownload = InstallationWizard.SelectedInstallationFiles.OrderByDescending(ip => ip.LanguageLCID == 1033); // So that the english version will be downloaded first
			_toDownload = new System.Collections.Generic.Queue<SharePointInstallationFile>(toDownload);
			_toExtract = new System.Collections.Generic.Queue<SharePointInstallationFile>();
			// With no files selected nothing starts, and the first completion tick moves straight
			// to the install step.
			TriggerNextDownload();
			completionObserverTimer.Start();
		}

		void Step30_Download_Load(object sender, EventArgs e) {
			downloadFilledBar.Percentage = 0;
			downloadStatusLabel.Text = Resources.txtPreparing;
			extractFilledBar.Percentage = 0;
			extractStatusLabel.Text = Resources.txtExtractionIdle;
		}

		private void ExtractByteProgression(string currentItemName, long currentItemBytesProcessed, long currentItemTotalBytes, byte currentItemPercent, long allFilesBytesProcessed, long allFilesTotalBytes, byte allFilesPercent, object userParams) {
			// A confirmed cancel stops the extraction at its next progress report.
			if (extractBgWorker.CancellationPending) throw new OperationCanceledException();
			// Progress is the percentage over all entries of the current zip; BackgroundWorker
			// raises ProgressChanged on the UI thread, where the bar is updated.
			extractBgWorker.ReportProgress(allFilesPercent, userParams);
		}

		void extractBgWorker_DoWork(object sender, DoWorkEventArgs e) {
			// The file is stored as the result first, so the completion handler knows which
			// package finished.
			e.Result = e.Argument;
			var file = (SharePointInstallationFile)e.Argument;

			var zipFileInfo = new FileInfo(Path.Combine(InstallationWizard.InstallationTempDir.FullName, file.GetZipFilename()));
			try {
				// A missing zip surfaces as an error in RunWorkerCompleted, which aborts the
				// installation.
				if (zipFileInfo.Exists == false) throw new Exception("ZIP file does not exist: " + zipFileInfo.FullName);

				var extractDir = _instPackMgr.GetExtractionDirectory(file);
				if (extractDir.Exists == false) extractDir.Create();

				Xceed.Zip.QuickZip.Unzip(zipFileInfo.FullName, extractDir.FullName, file.ZipPassword, true, true, true, null, new Xceed.Zip.QuickZip.ByteProgressionCallback(ExtractByteProgression), null, file, "*.*");
				// The zip is deleted only after a successful unzip.
				zipFileInfo.Delete();
			} catch (Exception ex) {
				// An exception raised while a cancel is pending, including the one thrown by the
				// progress callback, ends as a cancellation instead of an error.
				e.Cancel = extractBgWorker.CancellationPending;
				if (e.Cancel) return;
				_log.Error("Failed to unzip installation files: " + zipFileInfo.FullName, ex);
				throw;
			}
			// A cancel confirmed during the extraction starts no further one.
			e.Cancel = extractBgWorker.CancellationPending;
		}

		void extractBgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
			extractFilledBar.Percentage = e.ProgressPercentage;
		}

		/// <summary>
		/// An error shows its message, then both errors and cancellations abort everything; only a
		/// success goes on to the next queued extraction.
		/// </summary>
		void extractBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			if (e.Error != null) {
				_log.Error("Failed to extract file", e.Error);
				extractFilledBar.Percentage = 0;
				extractStatusLabel.Text = Resources.txtFailed;
				QMessageBox.Show(e.Error.Message, Resources.txtInstallFailedTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			if (e.Error != null || e.Cancelled) {
				CancelAllOperations();
				QMessageBox.Show(Resources.txtInstallAbortedText, Resources.txtInstallAbortedTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			var file = (SharePointInstallationFile)e.Result;
			_log.Info("Completed extracting file: " + file.ZipDownloadUrl);
			extractFilledBar.Percentage = 0;
			extractStatusLabel.Text = Resources.txtExtractionIdle;
			TriggerNextExtraction();
		}

		/// <summary>
		/// Runs only after CancelAllOperations and closes the wizard once neither the download nor
		/// the extraction is still busy.
		/// </summary>
		void cancelObserverTimer_Tick(object sender, EventArgs e) {
			// Observing background jobs to cancel
			if (_webClient.IsBusy || extractBgWorker.IsBusy) return; // Still busy
			cancelObserverTimer.Stop();
			downloadStatusLabel.Text = Resources.txtAbortedCleaningUp;
			extractStatusLabel.Text = Resources.txtAbortedCleaningUp;
			ParentWizard.Close();
		}

		/// <summary>
		/// Also waits for both queues, so a downloaded file still waiting to be unzipped keeps the
		/// page open.
		/// </summary>
		void completionObserverTimer_Tick(object sender, EventArgs e) {
			// Observing download queue
			if (_webClient.IsBusy || extractBgWorker.IsBusy || _toDownload.Count > 0 || _toExtract.Count > 0) return;
			completionObserverTimer.Stop();
			SetCurrentPage<Step40_Install>();
		}
	}
}
