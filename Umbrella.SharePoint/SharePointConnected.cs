using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Search.Administration;
using System;
namespace Umbrella.SharePoint
{
    /// <summary>
    /// Represents a class that accesses the local SharePoint installation.
    /// </summary>
    public abstract class SharePointConnected
    {
		/// <summary>
        /// Checks the current user; we must be Administrator in the SharePoint world.
        /// </summary>
        /// <exception cref="InvalidOperationException">The current user is not an administrator.</exception>
        public void CheckIsAdministrator()
        {
            // Throws instead of returning false, so a caller that checks first stops before any
            // farm change.
            if (!Farm.CurrentUserIsAdministrator())
                throw new InvalidOperationException("current user is not an administrator");
        }

        /// <summary>
        /// Gets the local SharePoint farm.
        /// </summary>
        protected SPFarm Farm
        {
            // Read from SPFarm.Local on every access rather than cached, so every service property
            // below sees the current local farm.
            get { return SPFarm.Local; }
        }

        /// <summary>
        /// Gets the version of SharePoint.
        /// </summary>
        public Version SharePointVersion
        {
            // Comes from the farm object, so it reflects the farm rather than this assembly's
            // version.
            get { return Farm.BuildVersion; }
        }

        /// <summary>
        /// Gets the SharePoint <i>SPDatabaseService</i> instance.
        /// </summary>
        protected SPDatabaseService DatabaseService
        {
            get { return Farm.Services.GetValue<SPDatabaseService>(); }
        }

        /// <summary>
        /// Gets the SharePoint <i>Search Service</i> instance.
        /// </summary>
        protected SPSearchService SearchService
        {
            // Matched by name as well as type, so only a service registered as SPSearch is
            // returned.
            get { return Farm.Services.GetValue<SPSearchService>("SPSearch"); }
        }

        /// <summary>
        /// Gets the SharePoint <i>SPDiagnostics Service</i> instance.
        /// </summary>
        protected SPDiagnosticsService DiagnosticsService
        {
            get { return Farm.Services.GetValue<SPDiagnosticsService>(); }
        }

        /// <summary>
        /// Gets the SharePoint <i>SPIncomingEmailService Service</i> instance.
        /// </summary>
        protected SPIncomingEmailService IncomingEmailService
        {
            get { return Farm.Services.GetValue<SPIncomingEmailService>(); }
        }

        /// <summary>
        /// Gets the SharePoint <i>SPOutboundMailService Service</i> instance.
        /// </summary>
        protected SPOutboundMailService OutboundMailService
        {
            get { return Farm.Services.GetValue<SPOutboundMailService>(); }
        }

        /// <summary>
        /// Gets the SharePoint Timer Service instance.
        /// </summary>
        protected SPTimerService TimerService
        {
            // Matched by the name SPTimerV3 as well as type; a timer service registered under
            // another name is not found.
            get { return Farm.Services.GetValue<SPTimerService>("SPTimerV3"); }
        }

        /// <summary>
        /// Gets the SharePoint <i>SPWebService Service</i> instance.
        /// </summary>
        protected SPWebService WebService
        {
            get { return Farm.Services.GetValue<SPWebService>(); }
        }
        private InstallationManager _instMgr = new InstallationManager();
    }
}
