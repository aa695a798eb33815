using Microsoft.HomeServer.SDK.Interop.v1;
using Microsoft.SharePoint.Administration;
using System;
using sp = Microsoft.SharePoint.Administration;
using Umbrella.Whs.Properties;
using log4net;
using log4net.Appender;
using Umbrella.Whs;

namespace Umbrella.SharePoint
{
    /// <summary>
    /// Represents a class that manages SharePoint's alternate access mappings.
    /// </summary>
    public sealed class AlternateAccessMappingManager : SharePointConnected
    {
        private readonly ILog _log = LogManager.GetLogger(typeof(AlternateAccessMappingManager));

        /// <summary>
        /// Updates the alternate access mapping based on the WHS configuration.
        /// </summary>
        public void UpdateMapping()
        {

            _log.Info("Updating SharePoint alternate access mapping...");
            try
            {
                string domainName = _info.GetDomainName();

                if (string.IsNullOrEmpty(domainName))
                {
                    _log.Info("No domain name set; removing mapping...");
                    foreach (SPAlternateUrlCollection coll in Farm.AlternateUrlCollections)
                    {
                    }
                }
                else
                {
                    _log.Info("Domain name: " + domainName + " ; updating mapping...");
                }

                _log.Info("Updated SharePoint alternate access mapping");
            }
            catch (Exception ex)
            {
                _log.Error("Failed to update alternate access mapping", ex);
                throw;
            }
        }

        public AlternateAccessMappingManager()
        {
            _info = new WHSInfoClass();
            _info.Init(Constants.ApplicationName);
        }

        private WHSInfo _info;
    }
}
