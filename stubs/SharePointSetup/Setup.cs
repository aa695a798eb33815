// Stand-in for SharePoint's setup.exe (core setup and language packs): prints its arguments and
// records the product that product.txt beside it names ("code=" and "name=" lines) in
// HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{code}, as an installer does.
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

static class Setup
{
   static int Main(string[] args)
   {
      Console.WriteLine("[setup] " + string.Join(" ", args));
      string productFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "product.txt");
      if (!File.Exists(productFile))
      {
         Console.Error.WriteLine("[setup] no product.txt beside setup.exe");
         return 1603;
      }
      var product = File.ReadAllLines(productFile).Where(l => l.Contains("=")).ToDictionary(l => l.Split('=')[0], l => l.Substring(l.IndexOf('=') + 1));
      using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{" + product["code"] + "}"))
         key.SetValue("DisplayName", product["name"]);
      Console.WriteLine("[setup] installed " + product["name"]);
      return 0;
   }
}
