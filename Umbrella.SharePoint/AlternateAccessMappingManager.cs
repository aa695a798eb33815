/*
 * Keeps SharePoint's Internet-zone alternate access mappings in step with the domain name
 * configured on the home server. The constructor opens a WHS info object, and UpdateMapping reads
 * the domain from it on each call. With no domain, it strips Internet URLs from every mapping
 * collection in the farm. Otherwise it swaps the Umbrella web application's Internet URLs for the
 * domain URLs built by WebsiteManager. Any failure is logged and rethrown.
 */
using Microsoft.HomeServer.SDK.Interop.v1;
using Microsoft.SharePoint.Administration;
using System;
using System.Linq;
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
                    // Every alternate URL collection in the local farm is cleared, not only the
                    // Umbrella one, and each is saved with Update.
                    foreach (SPAlternateUrlCollection coll in Farm.AlternateUrlCollections)
                    {
                        RemoveInternetUrls(coll);
                        coll.Update();
                    }
                }
                else
                {
                    _log.Info("Domain name: " + domainName + " ; updating mapping...");
                    // A new WebsiteManager reads the domain name again and builds the port-38080
                    // http and https URLs from its host part.
                    var website = new WebsiteManager();
                    SPAlternateUrlCollection urls = website.GetUmbrellaWebApplication().AlternateUrls;
                    // Old Internet entries are removed first, so the two additions replace them
                    // instead of piling up across calls.
                    RemoveInternetUrls(urls);
                    urls.Add(new SPAlternateUrl(website.UmbrellaDomainUrl, SPUrlZone.Internet));
                    urls.Add(new SPAlternateUrl(website.UmbrellaDomainUrlSecured, SPUrlZone.Internet));
                    urls.Update();
                }

                _log.Info("Updated SharePoint alternate access mapping");
            }
            catch (Exception ex)
            {
                _log.Error("Failed to update alternate access mapping", ex);
                throw;
            }
        }

        private static void RemoveInternetUrls(SPAlternateUrlCollection coll)
        {
            // ToList takes a snapshot, so Delete does not change the collection while it is being
            // enumerated.
            foreach (SPAlternateUrl url in coll.Where(u => u.UrlZone == SPUrlZone.Internet).ToList())
                coll.Delete(url);
        }

        public AlternateAccessMappingManager()
        {
            // Init must run with the application name before GetDomainName is called in
            // UpdateMapping.
            _info = new WHSInfoClass();
            _info.Init(Constants.ApplicationName);
        }

        private WHSInfo _info;
    }
}
