// Stand-in for the Windows Home Server SDK (Microsoft.HomeServer.SDK.Interop.v1): only the members
// that the project calls. Application folders are directories under the root that the environment
// variable WHS_ROOT names (default: <temp>/whs); the domain name is read from <root>/domain.txt (an
// absolute address such as https://myhome.homeserver.example, which WebsiteManager reads as a Uri) and
// the home computers from <root>/computers.txt ("name ip online" a line, online 1 or 0).
// Notifications are printed and kept as files in <root>/notifications while shown.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.HomeServer.SDK.Interop.v1
{
   public enum WHS_Notification_Severity { WHSNotifySevMin = 0, WHS_INFO = 0, WHS_WARNING = 1, WHS_ERROR = 2 }

   public interface IApplicationFolder
   {
      string Path { get; }
      int IsDuplicated { get; set; }
   }

   public interface IComputerInfo
   {
      string ComputerName { get; }
      string IPAddress { get; }
      int IsOnline { get; }
   }

   public interface IWHSInfo2
   {
      void Init(string applicationName);
      string GetDomainName();
      Array GetClientComputerInfo();
      IApplicationFolder CreateApplicationFolder(Guid id, string name);
      IApplicationFolder GetApplicationFolder(Guid id);
      void AddNotification(string id, WHS_Notification_Severity severity, string title, string description, string helpFile, string helpSection, string helpAnchor);
      void RemoveNotification(string id);
   }

   public interface WHSInfo : IWHSInfo2 { }

   public class WHSInfoClass : WHSInfo
   {
      string _application;

      public static string Root
      {
         get { return Environment.GetEnvironmentVariable("WHS_ROOT") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "whs"); }
      }

      static string InRoot(params string[] parts)
      {
         return System.IO.Path.Combine(new[] { Root }.Concat(parts).ToArray());
      }

      void CheckInit()
      {
         if (_application == null) throw new COMException("Init has not been called", unchecked((int)0x8000FFFF));
      }

      public void Init(string applicationName)
      {
         if (string.IsNullOrEmpty(applicationName)) throw new ArgumentException("null or empty", "applicationName");
         _application = applicationName;
      }

      public string GetDomainName()
      {
         CheckInit();
         string file = InRoot("domain.txt");
         return File.Exists(file) ? File.ReadAllText(file).Trim() : string.Empty;
      }

      public Array GetClientComputerInfo()
      {
         CheckInit();
         string file = InRoot("computers.txt");
         if (!File.Exists(file)) return new IComputerInfo[0];
         return File.ReadAllLines(file)
            .Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            .Where(p => p.Length > 0)
            .Select(p => (IComputerInfo)new ComputerInfo(p[0], p.Length > 1 ? p[1] : null, p.Length > 2 && p[2] == "0" ? 0 : 1))
            .ToArray();
      }

      public IApplicationFolder CreateApplicationFolder(Guid id, string name)
      {
         CheckInit();
         var folder = new ApplicationFolder(id);
         if (File.Exists(folder.InfoFile)) throw new COMException("Application folder exists: " + id, unchecked((int)0x800700B7));
         Directory.CreateDirectory(folder.Path);
         File.WriteAllText(folder.InfoFile, name + "\n0");
         return folder;
      }

      public IApplicationFolder GetApplicationFolder(Guid id)
      {
         CheckInit();
         var folder = new ApplicationFolder(id);
         if (!File.Exists(folder.InfoFile)) throw new COMException("Element not found: " + id, unchecked((int)0x80070490));
         return folder;
      }

      public void AddNotification(string id, WHS_Notification_Severity severity, string title, string description, string helpFile, string helpSection, string helpAnchor)
      {
         CheckInit();
         Directory.CreateDirectory(InRoot("notifications"));
         // The help file, section and anchor are ignored here.
         File.WriteAllText(InRoot("notifications", id + ".txt"), severity + "\n" + title + "\n" + description);
         Console.WriteLine("[Home Server] notification {0} shown: [{1}] {2}: {3}", id, severity, title, description);
      }

      public void RemoveNotification(string id)
      {
         CheckInit();
         File.Delete(InRoot("notifications", id + ".txt"));
         Console.WriteLine("[Home Server] notification {0} removed", id);
      }

      sealed class ApplicationFolder : IApplicationFolder
      {
         readonly Guid _id;
         public ApplicationFolder(Guid id) { _id = id; }
         public string Path { get { return InRoot("folders", _id.ToString("B")); } }
         public string InfoFile { get { return Path + ".info"; } }

         public int IsDuplicated
         {
            get { return int.Parse(File.ReadAllLines(InfoFile)[1]); }
            // This only records the flag in the info file. No files are duplicated, unlike on a
            // real home server.
            set { File.WriteAllText(InfoFile, File.ReadAllLines(InfoFile)[0] + "\n" + value); }
         }
      }

      sealed class ComputerInfo : IComputerInfo
      {
         public ComputerInfo(string name, string ip, int online) { ComputerName = name; IPAddress = ip; IsOnline = online; }
         public string ComputerName { get; private set; }
         public string IPAddress { get; private set; }
         public int IsOnline { get; private set; }
      }
   }
}
