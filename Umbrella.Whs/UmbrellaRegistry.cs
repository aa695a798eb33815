/*
 * Stores a per-machine instance id under HKLM and caches it in a static field for the life of the
 * process. GetInstanceId returns the cached value if set and otherwise reads the registry. When
 * the value is missing, it re-reads under a GlobalMutex, so that of two racing processes only the
 * first writes a new Guid.
 */
using log4net;
using System;
using Microsoft.Win32;
using Umbrella.Whs.Properties;

namespace Umbrella.Whs
{
   public static class UmbrellaRegistry
   {
      const string InstanceIdName = "InstanceId";
      static readonly string RegistryHklmPath = Constants.UmbrellaRegistryPath;
      static readonly Guid GlobalMutexGuid = new Guid("{D9712F9F-1811-4112-9E86-30D3A71F840D}");

      /// <summary>
      /// Opens the key writable and creates it if absent; the caller owns and disposes the returned
      /// key.
      /// </summary>
      public static RegistryKey OpenKey()
      {
         RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryHklmPath, true);
         if (key == null)
         {
            key = Registry.LocalMachine.CreateSubKey(RegistryHklmPath);
         }
         return key;
      }

      static Guid _instanceGuid = Guid.Empty;

      public static Guid GetInstanceId()
      {
         if (_instanceGuid != Guid.Empty) return _instanceGuid;

         string instanceId;
         using (RegistryKey key = UmbrellaRegistry.OpenKey())
         {
            instanceId = key.GetValue(InstanceIdName) as string;
            if (string.IsNullOrEmpty(instanceId))
               using (new GlobalMutex(GlobalMutexGuid).ForceLock)
               {
                  instanceId = key.GetValue(InstanceIdName) as string;
                  if (string.IsNullOrEmpty(instanceId))
                  {
                     _instanceGuid = Guid.NewGuid();
                     instanceId = _instanceGuid.ToString();
                     key.SetValue(InstanceIdName, instanceId);
                     // The recursive call returns at its first line because _instanceGuid is now
                     // set.
                     return GetInstanceId();
                  }
               }
         }
         // A stored value that is not a valid Guid string throws FormatException here.
         _instanceGuid = new Guid(instanceId);
         return _instanceGuid;
      }
   }
}
