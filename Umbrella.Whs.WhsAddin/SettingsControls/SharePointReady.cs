/*
 * Shows a link to the Umbrella SharePoint site and opens it when clicked. On load the URL comes
 * from a WebsiteManager and goes into both the link's text and its Tag. The click handler opens
 * the Tag value through the tab's services, so the text is only for display.
 */
using System;
using System.Windows.Forms;

using log4net;
using Umbrella.SharePoint;

using Microsoft.HomeServer.Controls;

using System.ComponentModel;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    public partial class SharePointReady : SettingsControlBase
    {
        private IContainer components = null;

        #region Initialization

        public SharePointReady(UmbrellaSettingsTab tab)
            : base(tab) {
            if (_log.IsDebugEnabled) _log.Debug("Initialization start");
            try {
                // Any exception while building the controls is logged as fatal and rethrown, so
                // the tab fails to create this control.
                InitializeComponent();

                if (_log.IsDebugEnabled) _log.Debug("Initialization done");
            } catch (Exception ex) {
                _log.Fatal("Failed to initialize", ex);
                throw;
            }
        }

        private void openSharePointWebLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                // Convert.ToString turns a null Tag into an empty string, so a click before Load
                // ran passes an empty URL rather than null.
                _tab.Services.OpenUrl(Convert.ToString(openSharePointWebLink.Tag));
            } catch (Exception ex) {
                _log.Error("Failed to open SharePoint website link", ex);
                // Errors from opening the link are shown to the user and do not escape the event
                // handler.
                QMessageBox.Show(ex.Message, Properties.Resources.txtErrorFailedOpeningSharePointWebsiteLink, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void SharePointReady_Load(object sender, EventArgs e) {
            if (_log.IsDebugEnabled) _log.Debug("Loading start");
            try {
                var wm = new WebsiteManager();
                var url = wm.UmbrellaWebsiteUrl.ToString();
                openSharePointWebLink.Text = url;
                // The same URL is kept in Tag because the click handler reads Tag, not Text.
                openSharePointWebLink.Tag = url;

                if (_log.IsDebugEnabled) _log.Debug("Loading done");
            } catch (Exception ex) {
                _log.Fatal("Failed to load", ex);
                throw;
            }
        }
        #endregion

    }
}
