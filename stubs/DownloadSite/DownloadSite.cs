// Stand-in for the site that serves SharePoint's installation packages: builds a
// password-protected zip a language in the layout that the installation steps expect (the English
// core package holds setup.exe, product.txt and database/SSEE_10.msi; a language pack holds
// setup.exe and product.txt; setup.exe is the setup stand-in), writes the package list that the
// add-in reads (the SharePoint setting InstallationPackageListPath), and serves the zips on
// 127.0.0.1. Usage: DownloadSite.exe PREFIX FOLDER (the list is FOLDER/packages.xml), for example
// http://127.0.0.1:38095/ downloads
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace DownloadSite
{
   public sealed class DownloadSite : IDisposable
   {
      const string WssProductCode = "8A165A8F-D816-4E84-8B1A-76C6C84B0FA6";
      const string SseeProductCode = "4AE39511-B431-43FE-A3C0-C367BB7A4E3B";
      readonly HttpListener _listener = new HttpListener();
      readonly string _folder;

      /// <summary>The languages offered: LCID, ISO code and title.</summary>
      static readonly (int Lcid, string Iso, string Title)[] Languages = { (1033, "en", "English"), (1031, "de", "Deutsch (German)") };

      public DownloadSite(string prefix, string folder)
      {
         _folder = Directory.CreateDirectory(folder).FullName;
         string setupExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "setup.exe");
         var list = new XElement("packages");
         foreach (var language in Languages)
         {
            string password = NewPassword();
            string zip = "wss30-" + language.Lcid + ".zip";
            var files = new Dictionary<string, byte[]>
            {
               { "setup.exe", File.ReadAllBytes(setupExe) },
               { "product.txt", Text(language.Lcid == 1033
                  ? "code=" + WssProductCode + "\nname=Microsoft Windows SharePoint Services 3.0\n"
                  : "code=90120000-1014-" + language.Lcid.ToString("X4") + "-0000-0000000FF1CE\nname=Windows SharePoint Services 3.0 Language Pack (" + language.Title + ")\n") }
            };
            if (language.Lcid == 1033) files.Add("database/SSEE_10.msi", Text("code=" + SseeProductCode + "\nname=Microsoft SQL Server 2005 Embedded Edition\n"));
            WriteZip(Path.Combine(_folder, zip), password, files);
            list.Add(new XElement("language", new XAttribute("lcid", language.Lcid), new XAttribute("iso", language.Iso), new XAttribute("title", language.Title)));
            list.Add(new XElement("file", new XAttribute("lcid", language.Lcid), new XAttribute("url", prefix + zip), new XAttribute("password", password)));
         }
         PackageList = Path.Combine(_folder, "packages.xml");
         list.Save(PackageList);
         _listener.Prefixes.Add(prefix);
         _listener.Start();
         new Thread(Serve) { IsBackground = true }.Start();
      }

      public string PackageList { get; private set; }

      static byte[] Text(string s) { return System.Text.Encoding.UTF8.GetBytes(s); }

      static string NewPassword()
      {
         var bytes = new byte[12];
         using (var random = RandomNumberGenerator.Create()) random.GetBytes(bytes);
         return Convert.ToBase64String(bytes);
      }

      static void WriteZip(string path, string password, Dictionary<string, byte[]> files)
      {
         using (var zip = new ZipOutputStream(File.Create(path)) { Password = password })
            foreach (var file in files)
            {
               zip.PutNextEntry(new ZipEntry(file.Key) { Size = file.Value.Length });
               zip.Write(file.Value, 0, file.Value.Length);
               zip.CloseEntry();
            }
      }

      void Serve()
      {
         while (_listener.IsListening)
         {
            HttpListenerContext ctx;
            try { ctx = _listener.GetContext(); }
            catch (Exception) { return; }
            string file = Path.Combine(_folder, Path.GetFileName(ctx.Request.Url.LocalPath));
            Console.WriteLine("[Downloads] GET " + ctx.Request.Url.LocalPath);
            try
            {
               if (!file.EndsWith(".zip") || !File.Exists(file)) { ctx.Response.StatusCode = 404; continue; }
               byte[] bytes = File.ReadAllBytes(file);
               ctx.Response.ContentType = "application/zip";
               ctx.Response.ContentLength64 = bytes.Length;
               ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex) { Console.WriteLine("[Downloads] failed: " + ex.Message); }
            finally { ctx.Response.Close(); }
         }
      }

      public void Dispose() { _listener.Close(); }

      static void Main(string[] args)
      {
         if (args.Length != 2)
         {
            Console.Error.WriteLine("usage: DownloadSite.exe PREFIX FOLDER");
            Environment.Exit(2);
         }
         using (var site = new DownloadSite(args[0], args[1]))
         {
            Console.WriteLine("[Downloads] serving " + args[0] + "; package list: " + site.PackageList);
            Thread.Sleep(Timeout.Infinite);
         }
      }
   }
}
