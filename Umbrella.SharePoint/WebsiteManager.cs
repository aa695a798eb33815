/*
 * Creates and configures the SharePoint web application for the Umbrella site on port 38080 beside
 * the existing home server site. URLs are built from the machine name and, when the home server
 * has one, the host of its domain name, read once in the constructor. CreateUmbrellaWebsite runs a
 * fixed sequence: create and provision the web application, deploy the solution, restart IIS,
 * create the root site collection, then set mappings, self-service site creation and web.config
 * changes. These steps need the service account password stored by
 * SharePointServiceAccount.Create. Each failure is logged and rethrown.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using log4net;
using Microsoft.HomeServer.SDK.Interop.v1;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Umbrella.SharePoint.Properties;
using Resources = Umbrella.SharePoint.Properties.Resources;
using System.Threading;
using Umbrella.Whs.Properties;
using System.Linq;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Reflection;
using Umbrella.Whs;
using Microsoft.SharePoint.Search.Administration;
using System.Xml;

namespace Umbrella.SharePoint
{
    /// <summary>
    /// Represents a class that manages the SharePoint Umbrella website.
    /// </summary>
    public sealed class WebsiteManager : SharePointConnected
    {
        /// <summary>
        /// Property-bag key under which CreateUmbrellaWebsite stores UmbrellaVersion.VersionId on
        /// the web application.
        /// </summary>
        public const string PropertyUmbrellaReleaseId = "UmbrellaReleaseId";

        private readonly ILog _log = LogManager.GetLogger(typeof(WebsiteManager));

        public Uri UmbrellaWebsiteUrl
        {
            get { return new Uri("http://" + Environment.MachineName + ":" + 38080); }
        }

        public Uri UmbrellaWebsiteUrlSecured
        {
            // Same host and port as UmbrellaWebsiteUrl but https; CreateUmbrellaWebsite maps it in
            // the Intranet zone.
            get { return new Uri("https://" + Environment.MachineName + ":" + 38080); }
        }

        public Uri UmbrellaDomainUrl
        {
            get { return (string.IsNullOrEmpty(_domainName) ? null : new Uri("http://" + _domainName + ":" + 38080)); }
        }

        public Uri UmbrellaDomainUrlSecured
        {
            get { return (string.IsNullOrEmpty(_domainName) ? null : new Uri("https://" + _domainName + ":" + 38080)); }
        }

        public Uri WhsWebsiteUrl
        {
            // No port is given, so the scheme's default applies; GetWhsWebApplication finds the
            // existing home server site by this URL.
            get { return new Uri("http://" + Environment.MachineName); }
        }

        public Uri WhsWebsiteUrlSecured
        {
            get { return new Uri("https://" + Environment.MachineName); }
        }

        public Uri WhsDomainUrl
        {
            // Domain counterparts of the home server URLs, without the Umbrella port; null when no
            // domain is set.
            get { return (string.IsNullOrEmpty(_domainName) ? null : new Uri("http://" + _domainName)); }
        }

        public Uri WhsDomainUrlSecured
        {
            get { return (string.IsNullOrEmpty(_domainName) ? null : new Uri("https://" + _domainName)); }
        }

        public string WhsDomainName
        {
            // Host part only, as set by the constructor, or null.
            get { return _domainName; }
        }

        public SPWebApplication GetWhsWebApplication()
        {
            return SPWebApplication.Lookup(WhsWebsiteUrl);
        }

        public SPWebApplication GetUmbrellaWebApplication()
        {
            return SPWebApplication.Lookup(UmbrellaWebsiteUrl);
        }

        public void RestartIIS()
        {
            // Runs iisreset /noforce until it succeeds. Exit code 1061 leads to a 5-second wait
            // and another attempt, with no retry limit. Any other failing exit code is rethrown to
            // the caller.
            while (true)
            {
                try
                {
                    RunProcessLogged iisreset = new RunProcessLogged("iisreset", "/noforce", null);
                    iisreset.Run();
                    return;
                }
                catch (ProcessFailedException ex)
                {
                    switch(ex.ExitCode)
                    {
                        case 1061:
                            _log.Warn("Failed to perform iisreset; waiting 5 seconds...");
                            Thread.Sleep(5000);              
                            break;
                        
                        default:
                            throw;
                    }
                }
            }
        }

        public void CreateUmbrellaWebsite(int languageLCID)
        {
            // Negative values are rejected, while 0 selects the current thread's UI culture, e.g.
            // en-US gives 1033.
            if (languageLCID < 0)
                throw new ArgumentException("value < 0", "languageLCID");
            if (languageLCID <= 0)
                languageLCID = Thread.CurrentThread.CurrentUICulture.LCID;
            
            _log.Info("Extending WHS website for language " + languageLCID + "...");
            try
            {
                // create extended website 
                SPWebApplication umbApp = CreateNewWebApplication(UmbrellaWebsiteUrl);
                // Update persists the release id so it is stored with the web application.
                umbApp.Properties[PropertyUmbrellaReleaseId] = UmbrellaVersion.VersionId;
                umbApp.Update();

                // deploy solution
                FileInfo wspFile = new FileInfo(Constants.UmbrellaSharePointSolution);
                _log.Info("Deploying solution: " + wspFile.Name + " ...");

                try
                {
                    // Removing an earlier copy lets Add succeed on a rerun; when none is present,
                    // the exception is ignored.
                    Farm.Solutions.Remove(wspFile.Name);
                }
                catch
                {
                    // ignore
                }
                
                SPSolution wsp = Farm.Solutions.Add(wspFile.FullName);
                // Deployed only to the newly created web application.
                wsp.DeployLocal(true, new Collection<SPWebApplication> { umbApp }, true);

                // somehow SharePoint sucks at processing the solution store
                _log.Info("Restarting IIS...");
                RestartIIS();

                // create site collection
                CreateSiteCollection(umbApp, Constants.UmbrellaSharePointSiteCollectionName, languageLCID, Resources.txtExtendedWhsWebsiteTitle, Resources.txtExtendedWhsWebsiteDesc);
                
                _log.Info("WHS website extended; Configuring website...");
                
                // configure blocked file extensions
                umbApp.BlockedFileExtensions.Clear();

                // configure alternate access mappings
                umbApp.AlternateUrls.Add(new SPAlternateUrl(UmbrellaWebsiteUrlSecured, SPUrlZone.Intranet));
                // Domain mappings are added only when the constructor found a domain;
                // AlternateAccessMappingManager.UpdateMapping later replaces them if the domain
                // changes.
                if (UmbrellaDomainUrl != null)
                {
                    umbApp.AlternateUrls.Add(new SPAlternateUrl(UmbrellaDomainUrl, SPUrlZone.Internet));
                    umbApp.AlternateUrls.Add(new SPAlternateUrl(UmbrellaDomainUrlSecured, SPUrlZone.Internet));
                }

                // One Update saves the Intranet and any Internet entries together.
                umbApp.AlternateUrls.Update();

                // configure self-site creation for all our users
                umbApp.SelfServiceSiteCreationEnabled = true;

                // configure SharePoint web.config modifications: no debugging details for remote visitors
                foreach (SPWebConfigModification mod in GetDisableDebuggingWebConfigModifications())
                {
                    // These carry sequences 201, 202 and 203 and are stored on the web application
                    // only; nothing touches web.config yet.
                    umbApp.WebConfigModifications.Add(mod);
                }

                // apply web.config modifications
                umbApp.Update();

                // umbApp.Update must come first, because this call writes the modifications stored
                // on web applications out to their web.config files.
                WebService.ApplyWebConfigModifications();

                _log.Info("WHS website extended");
            }
            catch (Exception ex)
            {
                // Steps already done, such as the created web application and the deployed
                // solution, stay in place when a later step throws.
                _log.Error("Failed to extend WHS website", ex);
                throw;
            }
        }

        // web.config modification sequence base
        private SPWebConfigModification[] GetEnableWhsFormsAuthWebConfigModifications()
        {
            // The prefix ++ increments before use, so the three modifications get sequences 101,
            // 102 and 103 in array order.
            int sequenceBase = 100;
            return new[] {
				new SPWebConfigModification
                {
                    // Together these switch authentication to Forms with the login page under
                    // /Remote and copy the home server remote site's machineKey, so both sites use
                    // the same keys.
                    Name = "mode",
                    Path = "/configuration/system.web/authentication",
                    Value = "Forms",
                    Type = SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute,
                    Owner = Resources.txtWebConfigModificationsOwner,
                    Sequence = (uint)++sequenceBase
                },
                new SPWebConfigModification
                {
                    Name = "forms",
                    Path = "/configuration/system.web/authentication",
                    Value = "<forms name=\"RemotePortalAuth\" loginUrl=\"/Remote/logon.aspx\" protection=\"All\" path=\"/\" timeout=\"12000\" requireSSL=\"false\" />",
                    Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode,
                    Owner = Resources.txtWebConfigModificationsOwner,
                    Sequence = (uint)++sequenceBase
                },
                new SPWebConfigModification
                {
                    Name = "machineKey",
                    Path = "/configuration/system.web",
                    Value = GetMachineKeyFromWhsWebsite(),
                    Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode,
                    Owner = Resources.txtWebConfigModificationsOwner,
                    Sequence = (uint)++sequenceBase
                }
			};
        }

        // web.config modification sequence base
        private SPWebConfigModification[] GetDisableDebuggingWebConfigModifications()
        {
            // Sequences come out as 201 to 203, apart from the 101 to 103 range used for forms
            // authentication.
            int sequenceBase = 200;
            return new[] {
				new SPWebConfigModification
                {
                    // Together these turn off debug compilation and page-level trace, and show
                    // detailed error pages only to local requests.
                    Name = "debug",
                    Path = "/configuration/system.web/compilation",
                    Value = "false",
                    Type = SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute,
                    Owner = Resources.txtWebConfigModificationsOwner,
                    Sequence = (uint)++sequenceBase
                },
				new SPWebConfigModification
                {
                    Name = "AllowPageLevelTrace",
                    Path = "/configuration/SharePoint/SafeMode",
                    Value = "false",
                    Type = SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute,
                    Owner = Resources.txtWebConfigModificationsOwner,
                    Sequence = (uint)++sequenceBase
				},
                new SPWebConfigModification
                {
                    Name = "mode",
                    Path = "/configuration/system.web/customErrors",
                    Value = "RemoteOnly",
                    Type = SPWebConfigModification.SPWebConfigModificationType.EnsureAttribute,
                    Owner = Resources.txtWebConfigModificationsOwner,
                    Sequence = (uint)++sequenceBase
                },
			};
        }

        private string GetMachineKeyFromWhsWebsite()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched.
                doc.XmlResolver = null;
                // A missing file throws from Load and, like a missing element, is logged and
                // rethrown.
                doc.Load("C:\\Inetpub\\remote\\web.config");

                XmlElement el = doc.SelectSingleNode("/configuration/system.web/machineKey") as XmlElement;
                if (el == null)
                    throw new Exception("machineKey not found in WHS remote website web.config");

                // OuterXml keeps the element with its attributes, the form used as the node value
                // of an EnsureChildNode modification.
                return el.OuterXml;
            }
            catch (Exception ex)
            {
                _log.Error("Failed to retrieve machine key from WHS remote website", ex);
                throw;
            }
        }

        public void CreateSiteCollection(SPWebApplication webApp, string templateName, int languageLCID, string title, string description)
        {
            // Description may be null and becomes empty. A languageLCID of 0 passes validation
            // here and is used as is, unlike in CreateUmbrellaWebsite, which replaces it.
            if (webApp == null)
                throw new ArgumentNullException("webApp");
            if (string.IsNullOrEmpty(templateName))
                throw new ArgumentException("null or empty", "templateName");
            if (languageLCID < 0)
                throw new ArgumentException("value < 0", "languageLCID");
            if (string.IsNullOrEmpty(title))
                throw new ArgumentException("null or empty", "title");

            _log.Info("Creating site collection on " + webApp.Name + " for language " + languageLCID + ": " + templateName + " ...");
            try
            {
                // service account as secondary site owner
                SharePointServiceAccount spacct = SharePointServiceAccount.Load();

                // administrator as primary site owner
                AdministratorAccount admAcct = new AdministratorAccount();

                // The site collection is created at the web application's root path; the SPSite is
                // disposed at once, since only its creation matters.
                using(SPSite site = webApp.Sites.Add("/", title, description ?? string.Empty, (uint)languageLCID, templateName, admAcct.UserName, admAcct.FullName, admAcct.EmailAddress, spacct.UserName, spacct.FullName, spacct.EmailAddress))
                {
                }
            }
            catch(Exception ex)
            {
                _log.Error("Failed to create site collection on " + webApp.Name + ": " + templateName, ex);
                throw;
            }
        }

        /// <summary>
        /// With the error flag set to true, any call to this method is a compile-time error.
        /// </summary>
        [Obsolete("does not work correctly :(",true)]
        public SPWebApplication ExtendExistingIisWebApplication(Uri url, DirectoryInfo dir)
        {
            if (url == null)
                throw new ArgumentNullException("url");
            if (dir == null)
                throw new ArgumentNullException("dir");
            if(!dir.Exists)
                throw new ArgumentException("directory does not exist: " + dir.FullName,"dir");
            
            url = new Uri(url.ToString().TrimEnd('/'));
            _log.Info("Extending existing web application: " + url + " ...");
            try
            {
                SharePointServiceAccount spacct = SharePointServiceAccount.Load();
                DatabaseManager dbMgr = new DatabaseManager();
                string webAppName = "SharePoint " + url.Host + " " + url.Port;
                bool useSsl = url.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase);

                // Found by name among public and non-public static members; the argument array
                // below must match its parameters in order and count.
                MethodInfo createMethod = typeof(SPWebApplication).GetMethod("CreateDefaultInstance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                SPWebApplication webApp = (SPWebApplication)createMethod.Invoke(null, new object[] {
                     WebService,
                     Guid.NewGuid(),
                     webAppName,
                     IdentityType.SpecificUser,
                     spacct.UserName,
                     spacct.Password,
                     webAppName,
                     useSsl,
                     null,
                     url.Port,
                     false,
                     dir,
                     url,
                     true,
                     true,
                     dbMgr.SqlServerName,
                     "WSS_Content_" + url.Host + "_" + url.Port,
                     null,
                     null,
                     SearchService.Instances[String.Empty],
                     false,
                     true
                });

                if(_log.IsDebugEnabled)
                    _log.Debug("Web application extended; Provisioning...");
                
                webApp.Provision();
                
                return webApp;
            }
            catch (Exception ex)
            {
                _log.Error("Failed to extend existing website: " + url, ex);
                throw;
           }
        }

        public SPWebApplication CreateNewWebApplication(Uri url)
        {
            if (url == null)
                throw new ArgumentNullException("url");

            _log.Info("Creating web application: " + url + " ...");
            try
            {
                SPWebApplicationBuilder builder = new SPWebApplicationBuilder(Farm);
                SharePointServiceAccount spacct = SharePointServiceAccount.Load();
                DatabaseManager dbMgr = new DatabaseManager();

                builder.Id = Guid.NewGuid();
                builder.ServerComment = "SharePoint " + url.Host + " " + url.Port;
                builder.CreateNewDatabase = true;
                builder.DatabaseServer = dbMgr.SqlServerName;
                builder.DatabaseName = "WSS_Content_" + url.Host + "_" + url.Port;
                builder.Port = url.Port;
                // The scheme is compared ignoring case, so any https URL turns SSL on.
                builder.UseSecureSocketsLayer = url.Scheme.Equals("https",StringComparison.OrdinalIgnoreCase);
                builder.DefaultZoneUri = url;
                builder.IdentityType = IdentityType.SpecificUser;
                builder.ApplicationPoolId = builder.ServerComment;
                // The application pool runs as the service account with the password decrypted by
                // Load.
                builder.ApplicationPoolUsername = spacct.UserName;
                builder.ApplicationPoolPassword = spacct.Password;
                builder.AllowAnonymousAccess = false;
                // Anonymous access is off and authentication is limited to NTLM.
                builder.UseNTLMExclusively = true;
                builder.SearchServiceInstance = (SPSearchServiceInstance)SearchService.Instances[String.Empty];

                SPWebApplication webApp = builder.Create();
                
                if (_log.IsDebugEnabled)
                    _log.Debug("Web application created; Provisioning...");
                
                // Provision still runs after Create to set the new application up on this server
                // before it is returned.
                webApp.Provision();
                
                _log.Info("Created web application: " + url);
                return webApp;
            }
            catch (Exception ex)
            {
                _log.Error("Failed to create web application: " + url, ex);
                throw;
            }
        }

        private IWHSInfo2 _info;

        /// <summary>
        /// Either a bare host or null; every Domain URL property tests it.
        /// </summary>
        private string _domainName;

        public WebsiteManager()
        {
            // Init must run with the application name before GetDomainName is called.
            _info = new WHSInfoClass();
            _info.Init(Constants.ApplicationName);

            string domainName = _info.GetDomainName();
            if (!string.IsNullOrEmpty(domainName))
            {
                Uri uri = new Uri(domainName);
                _domainName = uri.Host; // Uri.Uri only returns absolute domains (with http protocol)
            }
        }

        public void DeploySolutionToUmbrellaWebsite(FileInfo wspFile)
        {
            if (wspFile == null)
                throw new ArgumentNullException("wspFile");
            if (!wspFile.Exists)
                throw new ArgumentException("file does not exist: " + wspFile.FullName,"wspFile");

            _log.Info("Remove WSP from solution store: " + wspFile.Name + " ...");

            try
            {
                // A failed removal is only a warning, so a first deployment with nothing to remove
                // continues.
                Farm.Solutions.Remove(wspFile.Name);
            }
            catch(Exception ex)
            {
                _log.Warn("Failed to remove solution: " + wspFile.Name, ex);
            }

            _log.Info("Adding WSP to solution store: " + wspFile.FullName + " ...");

            SPSolution solution;
            try
            {
                // If adding fails, nothing has been deployed and the exception goes to the caller.
                solution = Farm.Solutions.Add(wspFile.FullName);
            }
            catch(Exception ex)
            {
                _log.Error("Failed to add solution to store: " + wspFile.FullName, ex);
                throw;
            }

            try
            {
                // The Umbrella web application is looked up by UmbrellaWebsiteUrl, so
                // CreateUmbrellaWebsite must already have created it.
                solution.DeployLocal(true, new Collection<SPWebApplication> { GetUmbrellaWebApplication() }, true);
            }
            catch(Exception ex)
            {
                _log.Error("Failed to deploy solution to Umbrella website: " + wspFile.Name, ex);
                throw;
            }
        }
    }
}
