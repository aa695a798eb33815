using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Umbrella.Whs.Properties
{
   /// <summary>
   /// Keeps a settings class's values in one XML file (named after the class) in the duplicated
   /// application folder; a setting that the file does not hold has its default value.
   /// </summary>
   public sealed class ApplicationFolderSettingsProvider : SettingsProvider
   {
      public override string ApplicationName { get; set; }

      public override void Initialize(string name, NameValueCollection config)
      {
         // ProviderBase.Initialize rejects a null or empty name, so the type name stands in for
         // it.
         base.Initialize(string.IsNullOrEmpty(name) ? GetType().Name : name, config);
      }

      static string GetFile(SettingsContext context)
      {
         // This gives one file for each settings group. The folder is not created here, so it must
         // already exist when Save runs.
         return Path.Combine(ApplicationFolders.Instance.DuplicatedDir.FullName, context["GroupName"] + ".xml");
      }

      static XElement Load(string file)
      {
         return File.Exists(file) ? XElement.Load(file) : new XElement("settings");
      }

      public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
      {
         // A missing file reads as an empty settings element, so every property keeps its default.
         XElement stored = Load(GetFile(context));
         var values = new SettingsPropertyValueCollection();
         foreach (SettingsProperty property in collection)
         {
            var value = new SettingsPropertyValue(property);
            XElement e = stored.Elements("setting").FirstOrDefault(s => (string)s.Attribute("name") == property.Name);
            if (e != null) value.SerializedValue = e.Value;
            value.IsDirty = false;
            values.Add(value);
         }
         return values;
      }

      public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
      {
         string file = GetFile(context);
         XElement stored = Load(file);
         foreach (SettingsPropertyValue value in collection)
         {
            if (!value.IsDirty) continue;
            // Every earlier element with this name is removed, so the file keeps at most one
            // element for each setting.
            stored.Elements("setting").Where(s => (string)s.Attribute("name") == value.Name).Remove();
            stored.Add(new XElement("setting", new XAttribute("name", value.Name), value.SerializedValue as string));
         }
         stored.Save(file);
      }
   }
}
