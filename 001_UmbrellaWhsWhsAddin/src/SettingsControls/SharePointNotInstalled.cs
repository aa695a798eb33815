using System.Drawing;
using System.Windows.Forms;
using Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    /// <summary>
    /// Says that SharePoint is not installed and opens the SharePoint installation wizard; when the
    /// wizard closes, the tab connects again.
    /// </summary>
    public class SharePointNotInstalled : SettingsControlBase
    {
        private readonly LinkLabel installSharePointLink = new LinkLabel { Name = "installSharePointLink", Location = new Point(46, 58), AutoSize = true, Text = "Install SharePoint now..." };

        public SharePointNotInstalled(UmbrellaSettingsTab tab) : base(tab)
        {
            Size = lineBox.Size = new Size(355, 90);
            lineBox.Title = "SharePoint";
            lineBox.Controls.Add(new PictureBox { Image = Properties.Resources.imgWarning, Location = new Point(16, 26), Size = new Size(24, 24), SizeMode = PictureBoxSizeMode.StretchImage });
            lineBox.Controls.Add(new Label { Location = new Point(46, 26), Size = new Size(295, 28), Text = "SharePoint is not installed on your home server." });
            lineBox.Controls.Add(installSharePointLink);
            installSharePointLink.LinkClicked += installSharePointLink_LinkClicked;
        }

        private void installSharePointLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (var wizard = new SharePointInstallationWizard())
                wizard.ShowDialog(this);
            _tab.SetState(UmbrellaSettingsTab.SettingsState.ConnectingToSharePoint);
        }
    }
}
