/*
 * Gives typed access to this extension's strings, each property looking its key up in one shared
 * resource manager. The manager is created on first use, and every lookup passes the culture held
 * in Culture, so setting it before a read changes which localized value comes back.
 */
namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {
        
        /// <summary>
        /// Created by the ResourceManager getter on first use and shared by all the string
        /// properties.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Stays null unless Culture is set, and GetString treats a null culture as the current UI
        /// culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// Nothing is kept per instance, since every member that holds state is static.
        /// </summary>
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The first read builds the manager for this base name from this assembly's
                // embedded resources, and later reads return that same manager.
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// The field is static, so a culture set here applies to every later lookup from any caller
        /// until it is set again.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string ArmGcc {
            get {
                // GetString returns null when the key is found neither for the chosen culture nor
                // for any culture it falls back to.
                return ResourceManager.GetString("ArmGcc", resourceCulture);
            }
        }

        internal static string ArmGccCpp {
            get {
                return ResourceManager.GetString("ArmGccCpp", resourceCulture);
            }
        }

        /// <summary>
        /// Like every property here, this looks the value up again on each read, and this class
        /// keeps no copy of the string.
        /// </summary>
        internal static string BinCommandLine {
            get {
                return ResourceManager.GetString("BinCommandLine", resourceCulture);
            }
        }

        internal static string CCompilerToolchainTemplate {
            get {
                return ResourceManager.GetString("CCompilerToolchainTemplate", resourceCulture);
            }
        }

        internal static string CleanExecutable {
            get {
                return ResourceManager.GetString("CleanExecutable", resourceCulture);
            }
        }

        internal static string CppCompilerToolchainTemplate {
            get {
                return ResourceManager.GetString("CppCompilerToolchainTemplate", resourceCulture);
            }
        }

        internal static string CustomCleanCommandLine {
            get {
                return ResourceManager.GetString("CustomCleanCommandLine", resourceCulture);
            }
        }

        internal static string EEPCommandLine {
            get {
                return ResourceManager.GetString("EEPCommandLine", resourceCulture);
            }
        }

        internal static string HexCommandLine {
            get {
                return ResourceManager.GetString("HexCommandLine", resourceCulture);
            }
        }

        internal static string LSSCommandLine {
            get {
                return ResourceManager.GetString("LSSCommandLine", resourceCulture);
            }
        }

        internal static string ObjectCopyExecutable {
            get {
                return ResourceManager.GetString("ObjectCopyExecutable", resourceCulture);
            }
        }

        internal static string ObjectDumpExecutable {
            get {
                return ResourceManager.GetString("ObjectDumpExecutable", resourceCulture);
            }
        }

        internal static string SizeCommandLine {
            get {
                return ResourceManager.GetString("SizeCommandLine", resourceCulture);
            }
        }

        internal static string SizeExecutable {
            get {
                return ResourceManager.GetString("SizeExecutable", resourceCulture);
            }
        }

        internal static string SRECCommandLine {
            get {
                return ResourceManager.GetString("SRECCommandLine", resourceCulture);
            }
        }
    }
}
