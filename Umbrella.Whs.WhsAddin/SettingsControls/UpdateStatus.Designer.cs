namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    partial class UpdateStatus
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
            this.components = new System.ComponentModel.Container();
            this.statusImage = new System.Windows.Forms.PictureBox();
            this.statusLabel = new System.Windows.Forms.Label();
            this.searchNowLink = new System.Windows.Forms.LinkLabel();
            this.openReleaseLink = new System.Windows.Forms.LinkLabel();
            this.searchBgWorker = new System.ComponentModel.BackgroundWorker();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lineBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusImage)).BeginInit();
            this.SuspendLayout();
            // 
            // lineBox
            // 
            this.lineBox.Controls.Add(this.statusImage);
            this.lineBox.Controls.Add(this.statusLabel);
            this.lineBox.Controls.Add(this.searchNowLink);
            this.lineBox.Controls.Add(this.openReleaseLink);
            this.lineBox.Size = new System.Drawing.Size(355, 110);
            this.lineBox.Title = "Updates";
            // 
            // statusImage
            // 
            this.statusImage.Location = new System.Drawing.Point(16, 26);
            this.statusImage.Name = "statusImage";
            this.statusImage.Size = new System.Drawing.Size(24, 24);
            this.statusImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.statusImage.TabIndex = 0;
            this.statusImage.TabStop = false;
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new System.Drawing.Point(46, 26);
            this.statusLabel.Name = "updateStatusLabel";
            this.statusLabel.Size = new System.Drawing.Size(295, 54);
            this.statusLabel.TabIndex = 1;
            // 
            // searchNowLink
            // 
            this.searchNowLink.AutoSize = true;
            this.searchNowLink.Location = new System.Drawing.Point(46, 84);
            this.searchNowLink.Name = "searchNowLink";
            this.searchNowLink.TabIndex = 2;
            this.searchNowLink.TabStop = true;
            this.searchNowLink.Text = "Search for updates now";
            this.searchNowLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.searchNowLink_LinkClicked);
            // 
            // openReleaseLink
            // 
            this.openReleaseLink.AutoSize = true;
            this.openReleaseLink.Location = new System.Drawing.Point(190, 84);
            this.openReleaseLink.Name = "openReleaseLink";
            this.openReleaseLink.TabIndex = 3;
            this.openReleaseLink.TabStop = true;
            this.openReleaseLink.Text = "Download";
            this.openReleaseLink.Visible = false;
            this.openReleaseLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.openReleaseLink_LinkClicked);
            // 
            // searchBgWorker
            // 
            this.searchBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.searchBgWorker_DoWork);
            this.searchBgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.searchBgWorker_RunWorkerCompleted);
            // 
            // UpdateStatus
            // 
            this.Name = "UpdateStatus";
            this.Size = new System.Drawing.Size(355, 110);
            this.Load += new System.EventHandler(this.UpdateStatus_Load);
            this.lineBox.ResumeLayout(false);
            this.lineBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusImage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox statusImage;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.LinkLabel searchNowLink;
        private System.Windows.Forms.LinkLabel openReleaseLink;
        private System.ComponentModel.BackgroundWorker searchBgWorker;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
