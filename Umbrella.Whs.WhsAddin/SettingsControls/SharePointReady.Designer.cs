 namespace Umbrella.Whs.WhsAddin.SettingsControls {
     partial class SharePointReady {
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
         private void InitializeComponent()
         {
             this.openSharePointWebLink = new System.Windows.Forms.LinkLabel();
			 System.Windows.Forms.Label label1;
             label1= new System.Windows.Forms.Label();
             this.lineBox.SuspendLayout();
             this.SuspendLayout();
             // 
             // lineBox
             // 
             this.lineBox.Controls.Add(label1);
             this.lineBox.Controls.Add(this.openSharePointWebLink);
             this.lineBox.Title = "SharePoint found";
             // 
             // label1
             // 
             label1.Location = new System.Drawing.Point(14, 25);
             label1.Name = "label1";
             label1.Size = new System.Drawing.Size(229, 14);
             label1.TabIndex = 2;
             label1.Text = "Open Umbrella SharePoint site:";
             // 
             // openSharePointWebLink
             // 
             this.openSharePointWebLink.Location = new System.Drawing.Point(37, 39);
             this.openSharePointWebLink.Name = "openSharePointWebLink";
             this.openSharePointWebLink.Size = new System.Drawing.Size(315, 13);
             this.openSharePointWebLink.TabIndex = 3;
             this.openSharePointWebLink.TabStop = true;
             this.openSharePointWebLink.Text = "http://server:99999";
             this.openSharePointWebLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.openSharePointWebLink_LinkClicked);
             // 
             // SharePointReady
             // 
             this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
             this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
             this.Name = "SharePointReady";
             this.Load += new System.EventHandler(this.SharePointReady_Load);
             this.lineBox.ResumeLayout(false);
             this.lineBox.PerformLayout();
             this.ResumeLayout(false);
         }

     #endregion

     private System.Windows.Forms.LinkLabel openSharePointWebLink;
     }
 }
