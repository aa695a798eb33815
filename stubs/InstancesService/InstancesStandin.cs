// Stand-in for the remote Instances web service (IInstancesService over BasicHttpBinding with MTOM).
// An HttpListener on 127.0.0.1 reads the SOAP envelope out of the MTOM request body, dispatches by
// SOAPAction, stores each reported error as an XML file in the store folder, and answers
// GetLatestVersion with the newest release of the product from the releases file, replying
// multipart/related. Usage: Instances.Standin.exe PREFIX RELEASES-FILE STORE-DIR
//   (for example http://127.0.0.1:38090/Instances/ releases.xml instances-store)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Instances.Contracts;

namespace Instances.Standin
{
   public sealed class InstancesStandin : IDisposable
   {
      const string Ns = "http://services.example/Instances";
      const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
      readonly HttpListener _listener = new HttpListener();
      readonly string _releasesFile;
      readonly DirectoryInfo _store;

      public InstancesStandin(string prefix, string releasesFile, string storeDir)
      {
         _releasesFile = releasesFile;
         _store = Directory.CreateDirectory(storeDir);
         _listener.Prefixes.Add(prefix);
         _listener.Start();
         new Thread(Serve) { IsBackground = true }.Start();
      }

      /// <summary>The releases file: &lt;releases&gt; with &lt;ReleaseInfo&gt; elements of the contract's fields.</summary>
      public static readonly XmlSerializer ReleasesSerializer = new XmlSerializer(typeof(ReleaseInfo[]), new XmlRootAttribute("releases"));

      public static ErrorInfo[] ReadStoredErrors(string storeDir)
      {
         var dcs = new DataContractSerializer(typeof(ErrorInfo), "error", Ns);
         return Directory.GetFiles(storeDir, "*.xml").OrderBy(f => f).Select(f =>
         {
            using (var r = XmlReader.Create(f)) return (ErrorInfo)dcs.ReadObject(r);
         }).ToArray();
      }

      void Serve()
      {
         while (_listener.IsListening)
         {
            HttpListenerContext ctx;
            try { ctx = _listener.GetContext(); }
            catch (Exception) { return; }
            try { Handle(ctx); }
            catch (Exception ex)
            {
               Console.WriteLine("[Instances] request failed: " + ex.Message);
               ctx.Response.StatusCode = 500;
               ctx.Response.Close();
            }
         }
      }

      void Handle(HttpListenerContext ctx)
      {
         string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
         int start = body.IndexOf("<s:Envelope", StringComparison.Ordinal);
         int end = body.IndexOf("</s:Envelope>", StringComparison.Ordinal) + "</s:Envelope>".Length;
         XElement call = XElement.Parse(body.Substring(start, end - start)).Element(XName.Get("Body", SoapNs)).Elements().First();
         string action = (ctx.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
         XElement result;
         if (action == Ns + "/IInstancesService/ReportError")
         {
            ErrorInfo error = Read<ErrorInfo>(call.Element(XName.Get("error", Ns)));
            string file = Path.Combine(_store.FullName, DateTime.UtcNow.Ticks + "-" + error.ErrorHash + ".xml");
            call.Element(XName.Get("error", Ns)).Save(file);
            Console.WriteLine("[Instances] error reported: {0} {1}", error.ErrorType, error.Message);
            result = new XElement(XName.Get("ReportErrorResponse", Ns));
         }
         else if (action == Ns + "/IInstancesService/GetLatestVersion")
         {
            LatestVersionQuery query = Read<LatestVersionQuery>(call.Element(XName.Get("query", Ns)));
            ReleaseInfo[] releases;
            using (var r = File.OpenRead(_releasesFile)) releases = (ReleaseInfo[])ReleasesSerializer.Deserialize(r);
            ReleaseInfo latest = releases.Where(ri => ri.ProductId == query.ProductId).OrderByDescending(ri => ri.ReleaseId).FirstOrDefault();
            Console.WriteLine("[Instances] latest version for {0} (#{1}): {2}", query.ProductId, query.CurrentVersionId, latest == null ? "none" : latest.VersionString);
            result = new XElement(XName.Get("GetLatestVersionResponse", Ns), Write(latest, "GetLatestVersionResult"));
         }
         else
            throw new InvalidOperationException("unknown action: " + action);
         Reply(ctx.Response, new XElement(XName.Get("Envelope", SoapNs), new XElement(XName.Get("Body", SoapNs), result)));
      }

      static T Read<T>(XElement e)
      {
         using (XmlReader r = e.CreateReader()) return (T)new DataContractSerializer(typeof(T), e.Name.LocalName, e.Name.NamespaceName).ReadObject(r);
      }

      static XElement Write<T>(T value, string name)
      {
         var doc = new XDocument();
         using (XmlWriter w = doc.CreateWriter()) new DataContractSerializer(typeof(T), name, Ns).WriteObject(w, value);
         return doc.Root;
      }

      static void Reply(HttpListenerResponse response, XElement envelope)
      {
         string boundary = "uuid:" + Guid.NewGuid();
         const string startId = "<http://tempuri.org/0>";
         response.ContentType = "multipart/related; type=\"application/xop+xml\"; start=\"" + startId + "\"; boundary=\"" + boundary + "\"; start-info=\"text/xml\"";
         string text = "--" + boundary + "\r\nContent-ID: " + startId + "\r\nContent-Transfer-Encoding: 8bit\r\n"
            + "Content-Type: application/xop+xml;charset=utf-8;type=\"text/xml\"\r\n\r\n"
            + envelope.ToString(SaveOptions.DisableFormatting) + "\r\n--" + boundary + "--\r\n";
         byte[] bytes = Encoding.UTF8.GetBytes(text);
         response.ContentLength64 = bytes.Length;
         response.OutputStream.Write(bytes, 0, bytes.Length);
         response.Close();
      }

      public void Dispose()
      {
         _listener.Close();
      }

      static void Main(string[] args)
      {
         if (args.Length != 3)
         {
            Console.Error.WriteLine("usage: Instances.Standin.exe PREFIX RELEASES-FILE STORE-DIR");
            Environment.Exit(2);
         }
         using (new InstancesStandin(args[0], args[1], args[2]))
         {
            Console.WriteLine("[Instances] listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
         }
      }
   }
}
