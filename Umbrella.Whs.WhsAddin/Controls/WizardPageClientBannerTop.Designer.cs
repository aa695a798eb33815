namespace Umbrella.Whs.WhsAddin.Controls
{
	public partial class WizardPageClientBannerTop : WizardPageClientBase
	{
		private System.ComponentModel.IContainer components = null;

		public WizardPageClientBannerTop()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();
			//
			// WizardPageClientBannerTop
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.MaximumSize = new System.Drawing.Size(494, 248);
			this.MinimumSize = new System.Drawing.Size(494, 248);
			this.Name = "WizardPageClientBannerTop";
			this.Size = new System.Drawing.Size(494, 248);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
