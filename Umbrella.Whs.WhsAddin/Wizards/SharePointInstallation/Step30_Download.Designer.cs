 namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation {
 	internal partial class Step30_Download {
 		/// <summary>
 		/// Required designer variable.
 		/// </summary>
 		private System.ComponentModel.IContainer components = null;

 		/// <summary> 
 		/// Clean up any resources being used.
 		/// </summary>
 		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
 		protected override void Dispose(bool disposing) {
 			if (disposing && (components != null)) {
 				components.Dispose();
 			}
 			base.Dispose(disposing);
 		}

 		#region Component Designer generated code

 		/// <summary>
 		/// Required method for Designer support - do not modify
 		/// the contents of this method with the code editor.
 		/// </summary>
 		private void InitializeComponent() {
 			this.components = new System.ComponentModel.Container();
 			this.downloadStatusLabel = new Microsoft.HomeServer.Controls.WizardPageStateLine();
 			this.downloadFilledBar = new Microsoft.HomeServer.Controls.FilledBar();
 			this.extractStatusLabel = new Microsoft.HomeServer.Controls.WizardPageStateLine();
 			this.extractFilledBar = new Microsoft.HomeServer.Controls.FilledBar();
 			this.extractBgWorker = new System.ComponentModel.BackgroundWorker();
 			this.cancelObserverTimer = new System.Windows.Forms.Timer(this.components);
 			this.completionObserverTimer = new System.Windows.Forms.Timer(this.components);
 			this.SuspendLayout();
 			// 
 			// downloadStatusLabel
 			// 
 			this.downloadStatusLabel.BackColor = System.Drawing.Color.Transparent;
 			this.downloadStatusLabel.Font = new System.Drawing.Font("Tahoma", 8F);
 			this.downloadStatusLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
 			this.downloadStatusLabel.Location = new System.Drawing.Point(76, 99);
 			this.downloadStatusLabel.Name = "downloadStatusLabel";
 			this.downloadStatusLabel.Size = new System.Drawing.Size(343, 16);
 			this.downloadStatusLabel.TabIndex = 4;
 			this.downloadStatusLabel.Text = "statusLabel";
 			this.downloadStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
 			// 
 			// downloadFilledBar
 			// 
 			this.downloadFilledBar.BackColor = System.Drawing.Color.White;
 			this.downloadFilledBar.BorderColor = System.Drawing.Color.Gray;
 			this.downloadFilledBar.EdgeStyle = Microsoft.HomeServer.Controls.FilledBar.EdgeStyles.Rounded;
 			this.downloadFilledBar.FillColor = System.Drawing.Color.Green;
 			this.downloadFilledBar.Location = new System.Drawing.Point(76, 86);
 			this.downloadFilledBar.Maximum = 100;
 			this.downloadFilledBar.Minimum = 0;
 			this.downloadFilledBar.Name = "downloadFilledBar";
 			this.downloadFilledBar.Percentage = 0;
 			this.downloadFilledBar.Size = new System.Drawing.Size(343, 13);
 			this.downloadFilledBar.TabIndex = 3;
 			this.downloadFilledBar.Value = 0;
 			// 
 			// extractStatusLabel
 			// 
 			this.extractStatusLabel.BackColor = System.Drawing.Color.Transparent;
 			this.extractStatusLabel.Font = new System.Drawing.Font("Tahoma", 8F);
 			this.extractStatusLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
 			this.extractStatusLabel.Location = new System.Drawing.Point(76, 160);
 			this.extractStatusLabel.Name = "extractStatusLabel";
 			this.extractStatusLabel.Size = new System.Drawing.Size(343, 16);
 			this.extractStatusLabel.TabIndex = 6;
 			this.extractStatusLabel.Text = "statusLabel";
 			this.extractStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
 			// 
 			// extractFilledBar
 			// 
 			this.extractFilledBar.BackColor = System.Drawing.Color.White;
 			this.extractFilledBar.BorderColor = System.Drawing.Color.Gray;
 			this.extractFilledBar.EdgeStyle = Microsoft.HomeServer.Controls.FilledBar.EdgeStyles.Rounded;
 			this.extractFilledBar.FillColor = System.Drawing.Color.Green;
 			this.extractFilledBar.Location = new System.Drawing.Point(76, 147);
 			this.extractFilledBar.Maximum = 100;
 			this.extractFilledBar.Minimum = 0;
 			this.extractFilledBar.Name = "extractFilledBar";
 			this.extractFilledBar.Percentage = 0;
 			this.extractFilledBar.Size = new System.Drawing.Size(343, 13);
 			this.extractFilledBar.TabIndex = 5;
 			this.extractFilledBar.Value = 0;
 			// 
 			// extractBgWorker
 			// 
 			this.extractBgWorker.WorkerReportsProgress = true;
 			this.extractBgWorker.WorkerSupportsCancellation = true;
 			this.extractBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.extractBgWorker_DoWork);
 			this.extractBgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.extractBgWorker_RunWorkerCompleted);
 			this.extractBgWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.extractBgWorker_ProgressChanged);
 			// 
 			// cancelObserverTimer
 			// 
 			this.cancelObserverTimer.Interval = 1000;
 			this.cancelObserverTimer.Tick += new System.EventHandler(this.cancelObserverTimer_Tick);
 			// 
 			// completionObserverTimer
 			// 
 			this.completionObserverTimer.Interval = 1000;
 			this.completionObserverTimer.Tick += new System.EventHandler(this.completionObserverTimer_Tick);
 			// 
 			// Step30_Download
 			// 
 			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
 			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
 			this.BackButtonName = Umbrella.Whs.WhsAddin.Controls.WizardPageClientButtonText.NoButton;
 			this.Controls.Add(this.extractStatusLabel);
 			this.Controls.Add(this.extractFilledBar);
 			this.Controls.Add(this.downloadStatusLabel);
 			this.Controls.Add(this.downloadFilledBar);
 			this.Name = "Step30_Download";
 			this.OkButtonName = Umbrella.Whs.WhsAddin.Controls.WizardPageClientButtonText.NoButton;
 			this.TitleText = "Downloading installation files...";
 			this.Load += new System.EventHandler(this.Step30_Download_Load);
 			this.CancelButtonClick += new System.EventHandler(this.Step30_Download_CancelButtonClick);
 			this.ResumeLayout(false);

 		}

 		#endregion

 		private Microsoft.HomeServer.Controls.WizardPageStateLine downloadStatusLabel;
 		private Microsoft.HomeServer.Controls.FilledBar downloadFilledBar;
 		private Microsoft.HomeServer.Controls.WizardPageStateLine extractStatusLabel;
 		private Microsoft.HomeServer.Controls.FilledBar extractFilledBar;
 		private System.ComponentModel.BackgroundWorker extractBgWorker;
 		private System.Windows.Forms.Timer cancelObserverTimer;
 		private System.Windows.Forms.Timer completionObserverTimer;
 	}
 }
