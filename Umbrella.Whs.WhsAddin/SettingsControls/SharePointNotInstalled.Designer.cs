namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    partial class SharePointNotInstalled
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
            System.Windows.Forms.PictureBox warningImage;
            System.Windows.Forms.Label label1;
            this.installSharePointLink = new System.Windows.Forms.LinkLabel();
            warningImage = new System.Windows.Forms.PictureBox();
            label1 = new System.Windows.Forms.Label();
            this.lineBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(warningImage)).BeginInit();
            this.SuspendLayout();
            // 
            // lineBox
            // 
            this.lineBox.Controls.Add(warningImage);
            this.lineBox.Controls.Add(label1);
            this.lineBox.Controls.Add(this.installSharePointLink);
            this.lineBox.Size = new System.Drawing.Size(355, 90);
            this.lineBox.Title = "SharePoint";
            // 
            // warningImage
            // 
            warningImage.Image = global::Umbrella.Whs.WhsAddin.Properties.Resources.imgWarning;
            warningImage.Location = new System.Drawing.Point(16, 26);
            warningImage.Name = "warningImage";
            warningImage.Size = new System.Drawing.Size(24, 24);
            warningImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            warningImage.TabIndex = 0;
            warningImage.TabStop = false;
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(46, 26);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(295, 28);
            label1.TabIndex = 1;
            label1.Text = "SharePoint is not installed on your home server.";
            // 
            // installSharePointLink
            // 
            this.installSharePointLink.AutoSize = true;
            this.installSharePointLink.Location = new System.Drawing.Point(46, 58);
            this.installSharePointLink.Name = "installSharePointLink";
            this.installSharePointLink.TabIndex = 2;
            this.installSharePointLink.TabStop = true;
            this.installSharePointLink.Text = "Install SharePoint now...";
            this.installSharePointLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.installSharePointLink_LinkClicked);
            // 
            // SharePointNotInstalled
            // 
            this.Name = "SharePointNotInstalled";
            this.Size = new System.Drawing.Size(355, 90);
            this.lineBox.ResumeLayout(false);
            this.lineBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(warningImage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.LinkLabel installSharePointLink;
    }
}
