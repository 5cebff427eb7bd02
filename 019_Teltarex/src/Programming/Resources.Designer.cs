namespace Teltarex.Programming
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Teltarex.Programming.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }

                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }

            set
            {
                resourceCulture = value;
            }
        }

        internal static string AppSection
        {
            get { return ResourceManager.GetString("AppSection", resourceCulture); }
        }

        internal static string BoardSettingsPageName
        {
            get { return ResourceManager.GetString("BoardSettingsPageName", resourceCulture); }
        }

        internal static string BootSection
        {
            get { return ResourceManager.GetString("BootSection", resourceCulture); }
        }

        internal static string Bytes
        {
            get { return ResourceManager.GetString("Bytes", resourceCulture); }
        }

        internal static string CardStackPageName
        {
            get { return ResourceManager.GetString("CardStackPageName", resourceCulture); }
        }

        internal static string DeviceInformationPageName
        {
            get { return ResourceManager.GetString("DeviceInformationPageName", resourceCulture); }
        }

        internal static string FusesPageName
        {
            get { return ResourceManager.GetString("FusesPageName", resourceCulture); }
        }

        internal static string GPNVMBitsPageName
        {
            get { return ResourceManager.GetString("GPNVMBitsPageName", resourceCulture); }
        }

        internal static string KiloBytes
        {
            get { return ResourceManager.GetString("KiloBytes", resourceCulture); }
        }

        internal static string LockBitsPageName
        {
            get { return ResourceManager.GetString("LockBitsPageName", resourceCulture); }
        }

        internal static string MemoriesPageName
        {
            get { return ResourceManager.GetString("MemoriesPageName", resourceCulture); }
        }

        internal static string OscillatorCalibrationPageName
        {
            get { return ResourceManager.GetString("OscillatorCalibrationPageName", resourceCulture); }
        }

        internal static string ProductionFilePageName
        {
            get { return ResourceManager.GetString("ProductionFilePageName", resourceCulture); }
        }

        internal static string ProductionSignaturesPageName
        {
            get { return ResourceManager.GetString("ProductionSignaturesPageName", resourceCulture); }
        }

        internal static string SecurityPageName
        {
            get { return ResourceManager.GetString("SecurityPageName", resourceCulture); }
        }

        internal static string String1
        {
            get { return ResourceManager.GetString("String1", resourceCulture); }
        }

        internal static string ToolInformationPageName
        {
            get { return ResourceManager.GetString("ToolInformationPageName", resourceCulture); }
        }

        internal static string ToolSettingsPageName
        {
            get { return ResourceManager.GetString("ToolSettingsPageName", resourceCulture); }
        }
    }
}
