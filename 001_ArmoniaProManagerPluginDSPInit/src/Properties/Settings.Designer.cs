namespace ArmoniaProManager.Plugin.DSPInit.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20000")]
        public int UpdateFirmwareWaitTime {
            get {
                return ((int)(this["UpdateFirmwareWaitTime"]));
            }
            set {
                this["UpdateFirmwareWaitTime"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("120000")]
        public int SharcUpdateFirmwareWaitTime {
            get {
                return ((int)(this["SharcUpdateFirmwareWaitTime"]));
            }
            set {
                this["SharcUpdateFirmwareWaitTime"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("90000")]
        public int IpalMdriveUpdateFirmwareTime {
            get {
                return ((int)(this["IpalMdriveUpdateFirmwareTime"]));
            }
            set {
                this["IpalMdriveUpdateFirmwareTime"] = value;
            }
        }
    }
}
