/*
 * Wizard page that runs the SharePoint installation. StartRealWork builds an ordered list of
 * install steps from the wizard's selections and starts a BackgroundWorker that performs them in
 * turn. Progress is reported by step weight to the bar and status label. The completion handler
 * shows a success, failure or aborted message and then closes the wizard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using log4net;
using Microsoft.HomeServer.Controls;
using Instances.Contracts;
using Umbrella.SharePoint;
using Umbrella.Whs.WhsAddin.Controls;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
	internal partial class Step40_Install : WizardPageClientBannerTop
	{
		private readonly ILog _log = LogManager.GetLogger(typeof (Step40_Install));
		private readonly InstallationManager _instMgr = new InstallationManager();
		private readonly InstallationPackagesManager _instPackMgr = new InstallationPackagesManager();
		private IList<IInstallStep> _installSteps;

		public Step40_Install()
		{
			InitializeComponent();

			filledBar.Percentage = 0;
			statusLabel.Text = Resources.txtPreparing;
		}

		/// <summary>
		/// Casts ParentWizard, so this page works only inside a SharePointInstallationWizard; any
		/// other wizard type throws InvalidCastException.
		/// </summary>
		private SharePointInstallationWizard InstallationWizard
		{
			get { return (SharePointInstallationWizard) ParentWizard; }
		}

		#region Overrides

		public override void StartRealWork()
		{
			base.StartRealWork();

			// The steps must exist before the worker starts, because DoWork reads _installSteps.
			CreateInstallationSteps();
			installerBgWorker.RunWorkerAsync();
		}

		#endregion

		private void CreateInstallationSteps()
		{
			// List order is run order: optional SQL Server first, then SharePoint packages with
			// LCID 1033 ahead of the rest, then provisioning, features, website and cleanup.
			// Ordering a bool descending puts true first, and the sort is stable, so the other
			// packages keep their selection order.
			var steps = new List<IInstallStep>();

			// install SQL Server (only if needed)
			if (!_instMgr.IsSSEEInstalled)
				steps.Add(new InstallStepSqlServerEmbeddedEdition(_instPackMgr.GetCoreExtractionDirectory()));

			// install SharePoint (en-US first and then the rest so that dependencies exist already)
			foreach (
				var ip in InstallationWizard.SelectedInstallationFiles.OrderByDescending(ip => ip.LanguageLCID == 1033))
			{
				string title = InstallationWizard.GetTitleForInstallationPackage(ip);
				steps.Add(new InstallStepSharePointSetup(ip, title));
			}

			// create service account
			steps.Add(new InstallStepCreateServiceAccount());

			// provision SharePoint: config and central administration databases, central admin
			steps.Add(new InstallStepConfigDbAndCentralAdmin());
			steps.Add(new InstallStepProvisionCentralAdmin());
			// install services
			steps.Add(new InstallStepInstallServices());

			// secure new resources
			steps.Add(new InstallStepSecureResources());

			// configure search
			steps.Add(new InstallStepConfigureSearch());

			// install our features
			steps.Add(new InstallStepInstallFeatures());

			// create web application
			steps.Add(
				new InstallStepCreateUmbrellaWebsite(InstallationWizard.SelectedInstallationFiles.Select(l => l.LanguageLCID)));

			// cleanup...
			steps.Add(new InstallStepCleanupTemp());

			// finalize
			steps.Add(new InstallStepFinalize());

			// Wrapped read-only, and the underlying list is local, so the steps cannot change
			// while the worker iterates them.
			_installSteps = steps.AsReadOnly();
		}

		private void installerBgWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// The percentage is completed weight over total weight, reported before each step.
			// With weights 10, 30 and 60 the reports are 0, 10 and 40, then 100 after the last
			// step succeeds.
			int fullWeight = _installSteps.Select(s => s.Weight).Sum();
			int currentWeight = 0;
			foreach (var step in _installSteps)
			{
				_log.Info("Starting installation step: " + step.Title);
				installerBgWorker.ReportProgress(currentWeight*100/fullWeight, step.Title + "...");
				try
				{
					step.PerformInstall();
					_log.Info("Successfully completed installation step: " + step.Title);
					currentWeight += step.Weight;
				}
				catch (Exception x)
				{
					// A failing step is logged and rethrown, which stops the loop;
					// RunWorkerCompleted receives the exception in e.Error.
					_log.Error("Installation step failed: " + step.Title, x);
					throw;
				}
			}
			installerBgWorker.ReportProgress(100, Resources.txtInstallDone);
		}

		private void installerBgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			filledBar.Percentage = e.ProgressPercentage;
			// UserState is always a string here, since every ReportProgress call above passes one.
			statusLabel.Text = (string)e.UserState;
		}

		private void installerBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// On error the bar is reset and the error message is shown, and then the aborted
			// message below appears as well; the wizard closes on every path.
			if (e.Error != null)
			{
				_log.Error("Failed to extract file", e.Error);

				filledBar.Percentage = 0;
				statusLabel.Text = Resources.txtFailed;

				QMessageBox.Show(e.Error.Message, Resources.txtInstallFailedTitle,
				                 System.Windows.Forms.MessageBoxButtons.OK,
				                 System.Windows.Forms.MessageBoxIcon.Error);
			}

			if (e.Error != null || e.Cancelled)
			{
				QMessageBox.Show(Resources.txtInstallAbortedText,
				                 Resources.txtInstallAbortedTitle,
				                 System.Windows.Forms.MessageBoxButtons.OK,
				                 System.Windows.Forms.MessageBoxIcon.Exclamation);

				InstallationWizard.Close();
			}
			else
			{
				QMessageBox.Show(Resources.txtInstallCompleteText,
				                 Resources.txtInstallCompleteTitle,
				                 System.Windows.Forms.MessageBoxButtons.OK,
				                 System.Windows.Forms.MessageBoxIcon.Information);

				InstallationWizard.Close();
			}
		}

		private void Step40_Install_CancelButtonClick(object sender, EventArgs e)
		{
			if (QMessageBox.Show(Resources.txtCancelVerifyText, Resources.txtCancelVerifyTitle,
			                     System.Windows.Forms.MessageBoxButtons.YesNo,
			                     System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
				return;

			// Disabled first so the confirmation cannot be repeated; CancelAsync requests
			// cancellation by setting the worker's CancellationPending flag.
			CancelButtonEnabled = false;
			installerBgWorker.CancelAsync();
		}
	}
}
