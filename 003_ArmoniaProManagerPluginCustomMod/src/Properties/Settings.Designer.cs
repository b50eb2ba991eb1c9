namespace ArmoniaProManager.Plugin.CustomModelBuilder.Properties {
    
    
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
        [global::System.Configuration.DefaultSettingValueAttribute("Models")]
        public string MODELS_DIR {
            get {
                return ((string)(this["MODELS_DIR"]));
            }
            set {
                this["MODELS_DIR"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00")]
        public string BUNDLE_VERSION {
            get {
                return ((string)(this["BUNDLE_VERSION"]));
            }
            set {
                this["BUNDLE_VERSION"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("33")]
        public string PRESET_LOAD_PROTECTION {
            get {
                return ((string)(this["PRESET_LOAD_PROTECTION"]));
            }
            set {
                this["PRESET_LOAD_PROTECTION"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Licence")]
        public string LICENCE_DIR {
            get {
                return ((string)(this["LICENCE_DIR"]));
            }
            set {
                this["LICENCE_DIR"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Data")]
        public string DATA_DIR {
            get {
                return ((string)(this["DATA_DIR"]));
            }
            set {
                this["DATA_DIR"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Settings")]
        public string PLUGIN_DIR {
            get {
                return ((string)(this["PLUGIN_DIR"]));
            }
            set {
                this["PLUGIN_DIR"] = value;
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
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultSerialPort {
            get {
                return ((string)(this["DefaultSerialPort"]));
            }
            set {
                this["DefaultSerialPort"] = value;
            }
        }
    }
}
