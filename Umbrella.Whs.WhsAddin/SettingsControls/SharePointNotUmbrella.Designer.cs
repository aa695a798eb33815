using System.Drawing;
using System.Windows.Forms;
using Umbrella.Whs.WhsAddin.Properties;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
	partial class SharePointNotUmbrella
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
			this.uninstallSharePointLink = new System.Windows.Forms.LinkLabel();
			System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(SharePointNotUmbrella));
			this.lineBox.SuspendLayout();
			this.SuspendLayout();
			// label1
			// 
			label1.Location = new System.Drawing.Point(14, 22);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(325, 74);
			label1.TabIndex = 2;
			label1.Text = resources.GetString("label1.Text");
			// 
			// lineBox
			//
			this.lineBox.Controls.Add(label1);
			this.lineBox.Controls.Add(this.uninstallSharePointLink);
			this.lineBox.Size = new System.Drawing.Size(355, 142);
			this.lineBox.Title = "SharePoint not supported";
			// 
			// uninstallSharePointLink
			// 
			this.uninstallSharePointLink.Location = new System.Drawing.Point(39, 96);
			this.uninstallSharePointLink.Name = "uninstallSharePointLink";
			this.uninstallSharePointLink.Size = new System.Drawing.Size(259, 13);
			this.uninstallSharePointLink.TabIndex = 3;
			this.uninstallSharePointLink.TabStop = true;
			this.uninstallSharePointLink.Text = "How to uninstall SharePoint manually?";
			this.uninstallSharePointLink.LinkClicked +=
				new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uninstallSharePointLink_LinkClicked);
			// 
			// SharePointNotUmbrella
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "SharePointNotUmbrella";
			this.Size = new System.Drawing.Size(355, 142);
			this.lineBox.ResumeLayout(false);
			this.lineBox.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private LinkLabel uninstallSharePointLink;
	}
}
