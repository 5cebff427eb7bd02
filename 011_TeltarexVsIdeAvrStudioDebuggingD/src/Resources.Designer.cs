namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Teltarex.VsIde.AvrStudio.Debugging.DebugEngine.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string BreakpointAVR8Error {
            get {
                return ResourceManager.GetString("BreakpointAVR8Error", resourceCulture);
            }
        }
        
        internal static string BreakpointErrorAddFailed {
            get {
                return ResourceManager.GetString("BreakpointErrorAddFailed", resourceCulture);
            }
        }
        
        internal static string BreakpointErrorUnsupportedRequest {
            get {
                return ResourceManager.GetString("BreakpointErrorUnsupportedRequest", resourceCulture);
            }
        }
        
        internal static string CPURegisterType {
            get {
                return ResourceManager.GetString("CPURegisterType", resourceCulture);
            }
        }
        
        internal static string DebugWariningSourceCodeModified {
            get {
                return ResourceManager.GetString("DebugWariningSourceCodeModified", resourceCulture);
            }
        }
        
        internal static string DeviceRegisterType {
            get {
                return ResourceManager.GetString("DeviceRegisterType", resourceCulture);
            }
        }
        
        internal static string LaunchFailedMessageDeviceError {
            get {
                return ResourceManager.GetString("LaunchFailedMessageDeviceError", resourceCulture);
            }
        }
        
        internal static string LaunchFailedMessageGeneral {
            get {
                return ResourceManager.GetString("LaunchFailedMessageGeneral", resourceCulture);
            }
        }
        
        internal static string LaunchFailedMessageTitle {
            get {
                return ResourceManager.GetString("LaunchFailedMessageTitle", resourceCulture);
            }
        }
        
        internal static string LaunchFailedMessageToolNotConnected {
            get {
                return ResourceManager.GetString("LaunchFailedMessageToolNotConnected", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap PausedImage {
            get {
                object obj = ResourceManager.GetObject("PausedImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string PortSupplierDescription {
            get {
                return ResourceManager.GetString("PortSupplierDescription", resourceCulture);
            }
        }
        
        internal static string ProcessTitle {
            get {
                return ResourceManager.GetString("ProcessTitle", resourceCulture);
            }
        }
        
        internal static string RegisterGroupCPU {
            get {
                return ResourceManager.GetString("RegisterGroupCPU", resourceCulture);
            }
        }
        
        internal static string RegisterGroupDeviceRegisters {
            get {
                return ResourceManager.GetString("RegisterGroupDeviceRegisters", resourceCulture);
            }
        }
        
        internal static string RegisterGroupFP {
            get {
                return ResourceManager.GetString("RegisterGroupFP", resourceCulture);
            }
        }
        
        internal static string RegisterGroupType {
            get {
                return ResourceManager.GetString("RegisterGroupType", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap RunningImage {
            get {
                object obj = ResourceManager.GetObject("RunningImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string StatusIndicatorImageNotFound {
            get {
                return ResourceManager.GetString("StatusIndicatorImageNotFound", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap StoppedImage {
            get {
                object obj = ResourceManager.GetObject("StoppedImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string TerminateDbgSessionCancel {
            get {
                return ResourceManager.GetString("TerminateDbgSessionCancel", resourceCulture);
            }
        }
        
        internal static string TerminateDbgSessionHeading {
            get {
                return ResourceManager.GetString("TerminateDbgSessionHeading", resourceCulture);
            }
        }
        
        internal static string TerminateDBGSessionHideDetails {
            get {
                return ResourceManager.GetString("TerminateDBGSessionHideDetails", resourceCulture);
            }
        }
        
        internal static string TerminateDbgSessionShowDetails {
            get {
                return ResourceManager.GetString("TerminateDbgSessionShowDetails", resourceCulture);
            }
        }
        
        internal static string TerminateDbgSessionTerminate {
            get {
                return ResourceManager.GetString("TerminateDbgSessionTerminate", resourceCulture);
            }
        }
        
        internal static string TerminateDbgSessionTitle {
            get {
                return ResourceManager.GetString("TerminateDbgSessionTitle", resourceCulture);
            }
        }
    }
}
