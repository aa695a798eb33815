namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    partial class Connecting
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
            System.Windows.Forms.PictureBox progressImage;
            this.statusLabel = new System.Windows.Forms.Label();
            this.decideBgWorker = new System.ComponentModel.BackgroundWorker();
            progressImage = new System.Windows.Forms.PictureBox();
            this.lineBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(progressImage)).BeginInit();
            this.SuspendLayout();
            // 
            // lineBox
            // 
            this.lineBox.Controls.Add(progressImage);
            this.lineBox.Controls.Add(this.statusLabel);
            this.lineBox.Size = new System.Drawing.Size(355, 80);
            this.lineBox.Title = "SharePoint";
            // 
            // progressImage
            // 
            progressImage.Image = global::Umbrella.Whs.WhsAddin.Properties.Resources.imgProgressAnim;
            progressImage.Location = new System.Drawing.Point(16, 30);
            progressImage.Name = "progressImage";
            progressImage.Size = new System.Drawing.Size(24, 24);
            progressImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            progressImage.TabIndex = 0;
            progressImage.TabStop = false;
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new System.Drawing.Point(46, 30);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(295, 30);
            this.statusLabel.TabIndex = 1;
            this.statusLabel.Text = "statusLabel";
            // 
            // decideBgWorker
            // 
            this.decideBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.decideBgWorker_DoWork);
            this.decideBgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.decideBgWorker_RunWorkerCompleted);
            // 
            // Connecting
            // 
            this.Name = "Connecting";
            this.Size = new System.Drawing.Size(355, 80);
            this.Load += new System.EventHandler(this.Connecting_Load);
            this.lineBox.ResumeLayout(false);
            this.lineBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(progressImage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label statusLabel;
        private System.ComponentModel.BackgroundWorker decideBgWorker;
    }
}
