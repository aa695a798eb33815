/*
 * Settings panel telling the user that SharePoint is not supported, with a link that opens a
 * manual-uninstall help page.
 */
using System;
using log4net;
using Microsoft.HomeServer.Controls;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
	public partial class SharePointNotUmbrella : SettingsControlBase
	{
		public SharePointNotUmbrella(UmbrellaSettingsTab tab)
			: base(tab)
		{
			if (_log.IsDebugEnabled) _log.Debug("Initialization start");
			// Failures in InitializeComponent are logged as fatal and rethrown, so the caller
			// still sees the exception.
			try
			{
				InitializeComponent();
				if (_log.IsDebugEnabled) _log.Debug("Initialization done");
			}
			catch (Exception x)
			{
				_log.Fatal("Failed to initialize", x);
				throw;
			}
		}

		private void uninstallSharePointLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				_tab.Services.OpenUrl("http://project-wiki.example/wikipage?title=UninstallSharePointManual");
			}
			catch (Exception x)
			{
				// If opening the page fails, the error is logged and its message is shown in a
				// dialog instead of propagating.
				_log.Error("Failed to open FAQ website link", x);
				QMessageBox.Show(x.Message, Properties.Resources.txtErrorFailedOpeningFaqLink,
				                 System.Windows.Forms.MessageBoxButtons.OK,
				                 System.Windows.Forms.MessageBoxIcon.Error);
			}
		}
	}
}
