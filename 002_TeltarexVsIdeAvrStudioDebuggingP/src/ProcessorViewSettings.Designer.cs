namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class ProcessorViewSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static ProcessorViewSettings defaultInstance = ((ProcessorViewSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ProcessorViewSettings())));
        
        public ProcessorViewSettings() {
        }

        public static ProcessorViewSettings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000000")]
        public ulong Frequency {
            get {
                return ((ulong)(this["Frequency"]));
            }
            set {
                this["Frequency"] = value;
            }
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
