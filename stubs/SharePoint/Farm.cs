// Stand-in for the SharePoint object model (Microsoft.SharePoint, .Administration,
// .Search.Administration): an in-memory farm of this process whose objects keep what is done to
// them and print it. Only the members that the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security;
using Microsoft.SharePoint.Search.Administration;

namespace Microsoft.SharePoint
{
   public class SPSite : IDisposable
   {
      public string Url { get; internal set; }
      public string Title { get; internal set; }
      public string Description { get; internal set; }
      public uint Language { get; internal set; }
      public string WebTemplate { get; internal set; }
      public string OwnerLogin { get; internal set; }
      public string SecondaryContactLogin { get; internal set; }
      public void Dispose() { }
   }
}

namespace Microsoft.SharePoint.Administration
{
   internal static class Log
   {
      public static void Print(string format, params object[] args) { Console.WriteLine("[SharePoint] " + format, args); }
   }

   public enum SPUrlZone { Default = 0, Intranet = 1, Internet = 2, Custom = 3, Extranet = 4 }

   public enum IdentityType { LocalSystem = 0, LocalService = 1, NetworkService = 2, SpecificUser = 3 }

   public class SPFarm
   {
      static readonly SPFarm _local = new SPFarm();
      public static SPFarm Local { get { return _local; } }

      internal readonly List<SPWebApplication> WebApplications = new List<SPWebApplication>();

      SPFarm()
      {
         Services = new SPServiceCollection(new SPWebService(), new SPDatabaseService(), new SPSearchService(), new SPDiagnosticsService(),
            new SPIncomingEmailService(), new SPOutboundMailService(), new SPTimerService());
         Solutions = new SPSolutionCollection();
      }

      /// <summary>The farm of Windows SharePoint Services 3.0 SP2 that the installation sets up.</summary>
      public Version BuildVersion { get { return new Version(12, 0, 0, 6425); } }
      public SPServiceCollection Services { get; private set; }
      public SPSolutionCollection Solutions { get; private set; }

      public IEnumerable<SPAlternateUrlCollection> AlternateUrlCollections
      {
         get { lock (WebApplications) return WebApplications.Select(w => w.AlternateUrls).ToList(); }
      }

      /// <summary>Farm administrators are the machine's administrators: here, root.</summary>
      public bool CurrentUserIsAdministrator()
      {
         return Environment.UserName == "root";
      }
   }

   public class SPServiceCollection : IEnumerable<SPService>
   {
      readonly List<SPService> _services;
      internal SPServiceCollection(params SPService[] services) { _services = services.ToList(); }

      public T GetValue<T>() where T : SPService { return _services.OfType<T>().FirstOrDefault(); }
      public T GetValue<T>(string name) where T : SPService { return _services.OfType<T>().FirstOrDefault(s => s.Name == name); }
      public IEnumerator<SPService> GetEnumerator() { return _services.GetEnumerator(); }
      IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
   }

   public class SPServiceInstance
   {
      public string Name { get; internal set; }
   }

   public class SPServiceInstanceCollection : IEnumerable<SPServiceInstance>
   {
      readonly List<SPServiceInstance> _instances = new List<SPServiceInstance>();
      internal void Add(SPServiceInstance instance) { _instances.Add(instance); }
      public SPServiceInstance this[string name] { get { return _instances.FirstOrDefault(i => i.Name == name); } }
      public IEnumerator<SPServiceInstance> GetEnumerator() { return _instances.GetEnumerator(); }
      IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
   }

   public abstract class SPService
   {
      protected SPService(string name) { Name = name; Instances = new SPServiceInstanceCollection(); }
      public string Name { get; private set; }
      public SPServiceInstanceCollection Instances { get; private set; }
   }

   public class SPDatabaseService : SPService { public SPDatabaseService() : base("") { } }
   public class SPDiagnosticsService : SPService { public SPDiagnosticsService() : base("SPDiagnostics") { } }
   public class SPIncomingEmailService : SPService { public SPIncomingEmailService() : base("SPIncomingEmail") { } }
   public class SPOutboundMailService : SPService { public SPOutboundMailService() : base("SPOutboundMail") { } }
   public class SPTimerService : SPService { public SPTimerService() : base("SPTimerV3") { } }

   public class SPWebService : SPService
   {
      public SPWebService() : base("") { }

      /// <summary>
      /// Only prints each modification of every web application. The real method writes them into
      /// the web.config files of the farm's servers.
      /// </summary>
      public void ApplyWebConfigModifications()
      {
         foreach (SPWebApplication app in SPFarm.Local.WebApplications.ToList())
            foreach (SPWebConfigModification mod in app.WebConfigModifications)
               Log.Print("web.config of {0}: {1} {2}/{3} = {4}", app.Name, mod.Type, mod.Path, mod.Name, mod.Value);
      }
   }

   public class SPAlternateUrl
   {
      public SPAlternateUrl(Uri incomingUrl, SPUrlZone urlZone)
      {
         if (incomingUrl == null) throw new ArgumentNullException("incomingUrl");
         IncomingUrl = incomingUrl.ToString().TrimEnd('/');
         UrlZone = urlZone;
      }
      public string IncomingUrl { get; private set; }
      public SPUrlZone UrlZone { get; private set; }
   }

   public class SPAlternateUrlCollection : IEnumerable<SPAlternateUrl>
   {
      readonly List<SPAlternateUrl> _urls = new List<SPAlternateUrl>();
      readonly string _name;
      internal SPAlternateUrlCollection(string name) { _name = name; }

      public void Add(SPAlternateUrl url)
      {
         if (_urls.Any(u => u.IncomingUrl.Equals(url.IncomingUrl, StringComparison.OrdinalIgnoreCase)))
            throw new ArgumentException("The URL is already mapped: " + url.IncomingUrl);
         _urls.Add(url);
         Log.Print("{0}: alternate URL {1} added ({2})", _name, url.IncomingUrl, url.UrlZone);
      }

      public void Delete(SPAlternateUrl url)
      {
         if (_urls.Remove(url)) Log.Print("{0}: alternate URL {1} deleted ({2})", _name, url.IncomingUrl, url.UrlZone);
      }

      public void Update() { Log.Print("{0}: alternate URLs updated: {1}", _name, string.Join(", ", _urls.Select(u => u.IncomingUrl))); }
      public IEnumerator<SPAlternateUrl> GetEnumerator() { return _urls.ToList().GetEnumerator(); }
      IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
   }

   public class SPWebConfigModification
   {
      public enum SPWebConfigModificationType { EnsureChildNode = 0, EnsureAttribute = 1, EnsureSection = 2 }
      public string Name { get; set; }
      public string Path { get; set; }
      public string Value { get; set; }
      public string Owner { get; set; }
      public uint Sequence { get; set; }
      public SPWebConfigModificationType Type { get; set; }
   }

   public class SPSiteCollection : IEnumerable<SPSite>
   {
      readonly List<SPSite> _sites = new List<SPSite>();
      readonly SPWebApplication _app;
      internal SPSiteCollection(SPWebApplication app) { _app = app; }

      public SPSite Add(string siteUrl, string title, string description, uint nLCID, string webTemplate, string ownerLogin, string ownerName,
         string ownerEmail, string secondaryContactLogin, string secondaryContactName, string secondaryContactEmail)
      {
         if (_sites.Any(s => s.Url == siteUrl)) throw new ArgumentException("A site collection exists at " + siteUrl);
         var site = new SPSite { Url = siteUrl, Title = title, Description = description, Language = nLCID, WebTemplate = webTemplate, OwnerLogin = ownerLogin, SecondaryContactLogin = secondaryContactLogin };
         _sites.Add(site);
         Log.Print("{0}: site collection {1} \"{2}\" ({3}, template {4}), owners {5} <{6}> and {7} <{8}>", _app.Name, siteUrl, title, nLCID, webTemplate, ownerLogin, ownerEmail, secondaryContactLogin, secondaryContactEmail);
         return site;
      }

      public IEnumerator<SPSite> GetEnumerator() { return _sites.GetEnumerator(); }
      IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
   }

   public class SPWebApplication
   {
      internal SPWebApplication(string name, Uri url)
      {
         Name = name;
         AlternateUrls = new SPAlternateUrlCollection(name);
         AlternateUrls.Add(new SPAlternateUrl(url, SPUrlZone.Default));
         Properties = new Hashtable();
         // Three entries, where a new SharePoint web application starts with a much longer blocked
         // list.
         BlockedFileExtensions = new Collection<string> { "bat", "exe", "vbs" };
         WebConfigModifications = new Collection<SPWebConfigModification>();
         Sites = new SPSiteCollection(this);
      }

      public string Name { get; private set; }
      public bool IsProvisioned { get; private set; }
      public Hashtable Properties { get; private set; }
      public Collection<string> BlockedFileExtensions { get; private set; }
      public SPAlternateUrlCollection AlternateUrls { get; private set; }
      public bool SelfServiceSiteCreationEnabled { get; set; }
      public Collection<SPWebConfigModification> WebConfigModifications { get; private set; }
      public SPSiteCollection Sites { get; private set; }
      public IList<SPSolution> DeployedSolutions { get { return SPFarm.Local.Solutions.Where(s => s.DeployedTo.Contains(this)).ToList(); } }

      /// <summary>The web application that one of whose URLs the address starts with, else null.</summary>
      public static SPWebApplication Lookup(Uri requestUri)
      {
         string url = requestUri.ToString().TrimEnd('/');
         lock (SPFarm.Local.WebApplications)
            return SPFarm.Local.WebApplications.FirstOrDefault(w => w.AlternateUrls.Any(u => url.Equals(u.IncomingUrl, StringComparison.OrdinalIgnoreCase)
               || url.StartsWith(u.IncomingUrl + "/", StringComparison.OrdinalIgnoreCase)));
      }

      /// <summary>
      /// Only sets the flag and prints. The real Provision sets up the web application's IIS site
      /// on the server.
      /// </summary>
      public void Provision()
      {
         IsProvisioned = true;
         Log.Print("{0}: provisioned", Name);
      }

      /// <summary>
      /// Only prints. The real Update saves the changes to the configuration database.
      /// </summary>
      public void Update()
      {
         Log.Print("{0}: updated (self-service site creation {1}, {2} web.config modifications, blocked extensions: {3}, properties: {4})", Name,
            SelfServiceSiteCreationEnabled, WebConfigModifications.Count, BlockedFileExtensions.Count,
            string.Join(", ", Properties.Keys.Cast<object>().Select(k => k + "=" + Properties[k])));
      }
   }

   public class SPWebApplicationBuilder
   {
      readonly SPFarm _farm;
      public SPWebApplicationBuilder(SPFarm farm)
      {
         if (farm == null) throw new ArgumentNullException("farm");
         _farm = farm;
      }

      public Guid Id { get; set; }
      public string ServerComment { get; set; }
      public bool CreateNewDatabase { get; set; }
      public string DatabaseServer { get; set; }
      public string DatabaseName { get; set; }
      public int Port { get; set; }
      public bool UseSecureSocketsLayer { get; set; }
      public Uri DefaultZoneUri { get; set; }
      public IdentityType IdentityType { get; set; }
      public string ApplicationPoolId { get; set; }
      public string ApplicationPoolUsername { get; set; }
      public SecureString ApplicationPoolPassword { get; set; }
      public bool AllowAnonymousAccess { get; set; }
      public bool UseNTLMExclusively { get; set; }
      public SPSearchServiceInstance SearchServiceInstance { get; set; }

      /// <summary>
      /// Only adds the application to the in-memory farm. The real Create also builds the IIS site
      /// and the content database. This stub ignores CreateNewDatabase, UseSecureSocketsLayer and
      /// the authentication settings.
      /// </summary>
      public SPWebApplication Create()
      {
         if (DefaultZoneUri == null) throw new InvalidOperationException("DefaultZoneUri is not set");
         if (SPWebApplication.Lookup(DefaultZoneUri) != null) throw new InvalidOperationException("A web application exists at " + DefaultZoneUri);
         if (IdentityType == IdentityType.SpecificUser && (string.IsNullOrEmpty(ApplicationPoolUsername) || ApplicationPoolPassword == null))
            throw new InvalidOperationException("the application pool account is missing");
         var app = new SPWebApplication(ServerComment, DefaultZoneUri);
         lock (_farm.WebApplications) _farm.WebApplications.Add(app);
         Log.Print("web application \"{0}\" created at {1} (port {2}), content database {3} on {4}, pool {5} as {6}", ServerComment, DefaultZoneUri, Port, DatabaseName, DatabaseServer, ApplicationPoolId, ApplicationPoolUsername);
         return app;
      }
   }

   public class SPSolution
   {
      internal SPSolution(string name) { Name = name; DeployedTo = new List<SPWebApplication>(); }
      public string Name { get; private set; }
      internal List<SPWebApplication> DeployedTo { get; private set; }

      /// <summary>
      /// Only records the deployment. The real method installs the solution's files on this server.
      /// Here globalInstallWPPackDlls and force are ignored.
      /// </summary>
      public void DeployLocal(bool globalInstallWPPackDlls, Collection<SPWebApplication> webApplications, bool force)
      {
         foreach (SPWebApplication app in webApplications)
         {
            if (app == null) throw new ArgumentNullException("webApplications", "no web application to deploy to");
            DeployedTo.Add(app);
            Log.Print("solution {0} deployed to {1}", Name, app.Name);
         }
      }
   }

   public class SPSolutionCollection : IEnumerable<SPSolution>
   {
      readonly List<SPSolution> _solutions = new List<SPSolution>();

      public SPSolution Add(string path)
      {
         if (!File.Exists(path)) throw new FileNotFoundException("solution file not found", path);
         string name = System.IO.Path.GetFileName(path);
         if (_solutions.Any(s => s.Name.Equals(name, StringComparison.OrdinalIgnoreCase))) throw new InvalidOperationException("A solution named " + name + " exists");
         var solution = new SPSolution(name);
         _solutions.Add(solution);
         Log.Print("solution {0} added from {1}", name, path);
         return solution;
      }

      public void Remove(string name)
      {
         SPSolution solution = _solutions.FirstOrDefault(s => s.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
         if (solution == null) throw new ArgumentException("No solution named " + name);
         _solutions.Remove(solution);
         Log.Print("solution {0} removed", name);
      }

      public IEnumerator<SPSolution> GetEnumerator() { return _solutions.GetEnumerator(); }
      IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
   }
}

namespace Microsoft.SharePoint.Search.Administration
{
   using Microsoft.SharePoint.Administration;

   public class SPSearchServiceInstance : SPServiceInstance { }

   public class SPSearchService : SPService
   {
      public SPSearchService() : base("SPSearch")
      {
         Instances.Add(new SPSearchServiceInstance { Name = "" });
      }
   }
}
