using System.Drawing;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
	partial class Step40_Install
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.installerBgWorker = new System.ComponentModel.BackgroundWorker();
			this.statusLabel = new Microsoft.HomeServer.Controls.WizardPageStateLine();
			this.filledBar = new Microsoft.HomeServer.Controls.FilledBar();
			this.SuspendLayout();
			//
			// installerBgWorker
			//
			this.installerBgWorker.WorkerReportsProgress = true;
			this.installerBgWorker.WorkerSupportsCancellation = true;
			this.installerBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.installerBgWorker_DoWork);
			this.installerBgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(
				this.installerBgWorker_RunWorkerCompleted);
			this.installerBgWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(
				this.installerBgWorker_ProgressChanged);
			//
			// statusLabel
			//
			this.statusLabel.BackColor = System.Drawing.Color.Transparent;
			this.statusLabel.Font = new System.Drawing.Font("Tahoma", 8F);
			this.statusLabel.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
			this.statusLabel.Location = new System.Drawing.Point(76, 131);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(343, 16);
			this.statusLabel.TabIndex = 4;
			this.statusLabel.Text = "statusLabel";
			this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// filledBar
			//
			this.filledBar.BackColor = System.Drawing.Color.White;
			this.filledBar.BorderColor = System.Drawing.Color.Gray;
			this.filledBar.EdgeStyle = Microsoft.HomeServer.Controls.FilledBar.EdgeStyles.SingleRounded;
			this.filledBar.FillColor = System.Drawing.Color.Green;
			this.filledBar.Location = new System.Drawing.Point(76, 118);
			this.filledBar.Maximum = 100;
			this.filledBar.Minimum = 0;
			this.filledBar.Name = "filledBar";
			this.filledBar.Percentage = 0;
			this.filledBar.Size = new System.Drawing.Size(343, 13);
			this.filledBar.TabIndex = 3;
			this.filledBar.Value = 0;
			//
			// Step40_Install
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackButtonName = Umbrella.Whs.WhsAddin.Controls.WizardPageClientButtonText.NoButton;
			this.CancelButtonEnabled = false;
			this.Controls.Add(this.statusLabel);
			this.Controls.Add(this.filledBar);
			this.Name = "Step40_Install";
			this.OkButtonName = Umbrella.Whs.WhsAddin.Controls.WizardPageClientButtonText.NoButton;
			this.TitleText = "Installing SharePoint...";
			this.CancelButtonClick += new System.EventHandler(this.Step40_Install_CancelButtonClick);
			this.ResumeLayout(false);
		}

		#endregion

		private System.ComponentModel.BackgroundWorker installerBgWorker;
		private Microsoft.HomeServer.Controls.WizardPageStateLine statusLabel;
		private Microsoft.HomeServer.Controls.FilledBar filledBar;
	}
}
