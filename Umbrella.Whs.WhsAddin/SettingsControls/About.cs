/*
 * Shows the about panel of the settings tab. The constructor builds the designer layout, fills the
 * version label and shows the instance id read from UmbrellaRegistry, and the two link handlers
 * pass fixed URLs to the tab's Services to open.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using log4net;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    /// <summary>
    /// Displays 'About'
    /// </summary>
    public partial class About : SettingsControlBase
    {
        #region Construction
        public About(UmbrellaSettingsTab tab) : base(tab)
        {
            if (_log.IsDebugEnabled) _log.Debug("Initialization start");
            try
            {
                InitializeComponent();

                // The version text comes from UmbrellaVersion placed into the resource format, not
                // from the assembly.
                aboutVersionTextLabel.Text = string.Format(Properties.Resources.txtAboutVersionText, UmbrellaVersion.VersionString);
                // The id is shown through ToString in a read-only, borderless text box, so it can
                // be selected and copied but not edited.
                instanceId.Text = UmbrellaRegistry.GetInstanceId().ToString();

                if (_log.IsDebugEnabled) _log.Debug("Initialization done");
            }
            catch (Exception ex)
            {
                _log.Fatal("Failed to initialize", ex);
                // Failures are logged at fatal level and rethrown, so a bad layout or registry
                // read aborts construction instead of leaving a half-filled panel.
                throw;
            }
        }
        #endregion

        #region Button handlers
        private void homepageLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opening the link is delegated to the owning tab's Services.
            _tab.Services.OpenUrl(Umbrella.Whs.Properties.Constants.HomepageUrl);
        }

        private void showLicenseLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            _tab.Services.OpenUrl(Umbrella.Whs.Properties.Constants.LicenseUrl);
        }
        #endregion
    }
}
