namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    partial class ServiceNotRunning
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
            System.Windows.Forms.Label label7;
            this.statusImage = new System.Windows.Forms.PictureBox();
            this.serviceStatusLabel = new System.Windows.Forms.Label();
            this.startServiceLink = new System.Windows.Forms.LinkLabel();
            this.startServiceBgWorker = new System.ComponentModel.BackgroundWorker();
            label7 = new System.Windows.Forms.Label();
            this.lineBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusImage)).BeginInit();
            this.SuspendLayout();
            // 
            // lineBox
            // 
            this.lineBox.Controls.Add(this.statusImage);
            this.lineBox.Controls.Add(label7);
            this.lineBox.Controls.Add(this.serviceStatusLabel);
            this.lineBox.Controls.Add(this.startServiceLink);
            this.lineBox.Title = "Codename \"Umbrella\"";
            // 
            // label7
            // 
            label7.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label7.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label7.Location = new System.Drawing.Point(61, 38);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(279, 22);
            label7.TabIndex = 7;
            label7.Text = "Service not running!";
            label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // statusImage
            // 
            this.statusImage.Image = global::Umbrella.Whs.WhsAddin.Properties.Resources.imgError;
            this.statusImage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.statusImage.InitialImage = null;
            this.statusImage.Location = new System.Drawing.Point(7, 25);
            this.statusImage.Name = "statusImage";
            this.statusImage.Size = new System.Drawing.Size(48, 48);
            this.statusImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.statusImage.TabIndex = 6;
            this.statusImage.TabStop = false;
            this.statusImage.WaitOnLoad = true;
            // 
            // serviceStatusLabel
            // 
            this.serviceStatusLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.serviceStatusLabel.Location = new System.Drawing.Point(86, 60);
            this.serviceStatusLabel.Name = "serviceStatusLabel";
            this.serviceStatusLabel.Size = new System.Drawing.Size(265, 13);
            this.serviceStatusLabel.TabIndex = 9;
            this.serviceStatusLabel.Text = "serviceStatusLabel";
            // 
            // startServiceLink
            // 
            this.startServiceLink.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.startServiceLink.Location = new System.Drawing.Point(229, 81);
            this.startServiceLink.Name = "startServiceLink";
            this.startServiceLink.Size = new System.Drawing.Size(125, 13);
            this.startServiceLink.TabIndex = 8;
            this.startServiceLink.TabStop = true;
            this.startServiceLink.Text = "Start Service";
            this.startServiceLink.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.startServiceLink.Visible = false;
            this.startServiceLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.startServiceLink_LinkClicked);
            // 
            // startServiceBgWorker
            // 
            this.startServiceBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.startServiceBgWorker_DoWork);
            this.startServiceBgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.startServiceBgWorker_RunWorkerCompleted);
            // 
            // ServiceNotRunning
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ServiceNotRunning";
            this.Load += new System.EventHandler(this.ServiceNotRunning_Load);
            this.lineBox.ResumeLayout(false);
            this.lineBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusImage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label serviceStatusLabel;
        private System.Windows.Forms.LinkLabel startServiceLink;
        private System.Windows.Forms.PictureBox statusImage;
        private System.ComponentModel.BackgroundWorker startServiceBgWorker;

    }
}
