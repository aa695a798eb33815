namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
    partial class Step10_Prepare
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.filledBar = new Microsoft.HomeServer.Controls.FilledBar();
            this.statusLabel = new Microsoft.HomeServer.Controls.WizardPageStateLine();
            this.loadBgWorker = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // filledBar
            // 
            this.filledBar.BackColor = System.Drawing.Color.White;
            this.filledBar.BorderColor = System.Drawing.Color.Gray;
            this.filledBar.EdgeStyle = default(Microsoft.HomeServer.Controls.FilledBar.EdgeStyles);
            this.filledBar.FillColor = System.Drawing.Color.Green;
            this.filledBar.Location = new System.Drawing.Point(76, 118);
            this.filledBar.Maximum = 100;
            this.filledBar.Minimum = 0;
            this.filledBar.Name = "filledBar";
            this.filledBar.Percentage = 0;
            this.filledBar.Size = new System.Drawing.Size(343, 13);
            this.filledBar.TabIndex = 1;
            this.filledBar.Value = 0;
            // 
            // statusLabel
            // 
            this.statusLabel.BackColor = System.Drawing.Color.Transparent;
            this.statusLabel.Font = new System.Drawing.Font("Tahoma", 8F);
            this.statusLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.statusLabel.Location = new System.Drawing.Point(76, 136);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(343, 16);
            this.statusLabel.TabIndex = 2;
            this.statusLabel.Text = "statusLabel";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // loadBgWorker
            // 
            this.loadBgWorker.WorkerReportsProgress = true;
            this.loadBgWorker.WorkerSupportsCancellation = true;
            this.loadBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.loadBgWorker_DoWork);
            this.loadBgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.loadBgWorker_RunWorkerCompleted);
            this.loadBgWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.loadBgWorker_ProgressChanged);
            // 
            // Step10_Prepare
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackButtonName = Umbrella.Whs.WhsAddin.Controls.WizardPageClientButtonText.NoButton;
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.filledBar);
            this.Name = "Step10_Prepare";
            this.OkButtonName = Umbrella.Whs.WhsAddin.Controls.WizardPageClientButtonText.NoButton;
            this.TitleText = "Preparing installation...";
            this.Load += new System.EventHandler(this.Step10_Prepare_Load);
            this.CancelButtonClick += new System.EventHandler(this.Step10_Prepare_CancelButtonClick);
            this.ResumeLayout(false);

        }

        #endregion

        private Microsoft.HomeServer.Controls.FilledBar filledBar;
        private Microsoft.HomeServer.Controls.WizardPageStateLine statusLabel;
        private System.ComponentModel.BackgroundWorker loadBgWorker;


    }
}
