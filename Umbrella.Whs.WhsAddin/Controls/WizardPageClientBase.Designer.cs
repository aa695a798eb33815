namespace Umbrella.Whs.WhsAddin.Controls
{
	partial class WizardPageClientBase
	{
		private System.ComponentModel.IContainer components = null;

		public WizardPageClientBase()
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
			// WizardPageClientBase
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Font = new System.Drawing.Font("Tahoma", 8F);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "WizardPageClientBase";
			this.ResumeLayout(false);

		}

		#endregion
	}
}
