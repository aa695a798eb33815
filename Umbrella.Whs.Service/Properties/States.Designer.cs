namespace Umbrella.Whs.Service.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleContainerCodeGenerator", "10.0.0.0")]
    public sealed partial class States : global::System.Configuration.ApplicationSettingsBase {
        
        private static States defaultInstance = ((States)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new States())));
        
        public static States Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SubmittedErrors {
            get {
                return ((int)(this["SubmittedErrors"]));
            }
            set {
                this["SubmittedErrors"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0 CTP1 (offline)")]
        public string CheckUpdateLastVersion {
            get {
                return ((string)(this["CheckUpdateLastVersion"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1-01-01T0:0:0")]
        public global::System.DateTime CheckUpdateLastCheck {
            get {
                return ((global::System.DateTime)(this["CheckUpdateLastCheck"]));
            }
            set {
                this["CheckUpdateLastCheck"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.0.0 CTP1 (offline)")]
        public string CheckUpdateLastNewVersion {
            get {
                return ((string)(this["CheckUpdateLastNewVersion"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CheckUpdateLastNeedsRestart {
            get {
                return ((bool)(this["CheckUpdateLastNeedsRestart"]));
            }
        }
    }
}
