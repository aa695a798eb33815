namespace Umbrella.Whs.WhsAddin.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// DbgSetting: Forces detection of SharePoint (if exists)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SettingsProviderAttribute(typeof (Umbrella.Whs.Properties.ApplicationFolderSettingsProvider))]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DebugForceSharePointNotUmbrellaMode {
            get {
                return ((bool)(this["DebugForceSharePointNotUmbrellaMode"]));
            }
        }
    }
}
