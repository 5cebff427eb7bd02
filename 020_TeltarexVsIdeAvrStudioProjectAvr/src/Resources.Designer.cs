namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter {
    /// <summary>
    ///   Strings of the import pages.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string LocationPathInvalid {
            get {
                return ResourceManager.GetString("LocationPathInvalid");
            }
        }
        
        internal static string InvalidProjectName {
            get {
                return ResourceManager.GetString("InvalidProjectName");
            }
        }
    }
}
