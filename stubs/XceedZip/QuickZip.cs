// Stand-in for Xceed Zip: QuickZip.Unzip with the signature of its one call, handed on to
// SharpZipLib (password-protected zips included), reporting byte progress; and the two
// Licenser.LicenseKey properties, which only keep what is set.
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace Xceed.FileSystem
{
   public static class Licenser
   {
      public static string LicenseKey { get; set; }
   }
}

namespace Xceed.Zip
{
   public static class Licenser
   {
      public static string LicenseKey { get; set; }
   }

   public static class QuickZip
   {
      public delegate void ByteProgressionCallback(string currentItemName, long currentItemBytesProcessed, long currentItemTotalBytes, byte currentItemPercent,
         long allFilesBytesProcessed, long allFilesTotalBytes, byte allFilesPercent, object userParams);

      /// <summary>
      /// Extracts the entries that match the file masks (only "*.*" and exact names) into the
      /// destination folder; a wrong password throws.
      /// </summary>
      public static void Unzip(string zipFileName, string destinationFolder, string password, bool replaceExistingFiles, bool preservePaths, bool ignoreErrors,
         object diskRequiredCallback, ByteProgressionCallback byteProgression, object itemProgression, object userParams, params string[] filesToUnzip)
      {
         using (var zip = new ZipFile(zipFileName))
         {
            zip.Password = string.IsNullOrEmpty(password) ? null : password;
            var entries = zip.Cast<ZipEntry>().Where(e => e.IsFile && filesToUnzip.Any(m => m == "*.*" || m == "*" || m.Equals(e.Name, StringComparison.OrdinalIgnoreCase))).ToList();
            long total = entries.Sum(e => e.Size), done = 0;
            var buffer = new byte[81920];
            foreach (ZipEntry entry in entries)
            {
               string target = Path.Combine(destinationFolder, preservePaths ? entry.Name : Path.GetFileName(entry.Name));
               if (File.Exists(target) && !replaceExistingFiles) continue;
               Directory.CreateDirectory(Path.GetDirectoryName(target));
               long itemDone = 0;
               using (Stream input = zip.GetInputStream(entry))
               using (Stream output = File.Create(target))
               {
                  int read;
                  while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                  {
                     output.Write(buffer, 0, read);
                     itemDone += read;
                     done += read;
                     if (byteProgression != null)
                        byteProgression(entry.Name, itemDone, entry.Size, Percent(itemDone, entry.Size), done, total, Percent(done, total), userParams);
                  }
               }
            }
         }
      }

      static byte Percent(long part, long whole)
      {
         return (byte)(whole <= 0 ? 100 : Math.Min(100, part * 100 / whole));
      }
   }
}
