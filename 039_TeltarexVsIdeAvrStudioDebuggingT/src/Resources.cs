/*
 * Looks up the view's strings by key through one resource manager that is created on first use
 * from the resources embedded in this assembly.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.TargetView {
    /// <summary>
    ///   The view's strings.
    /// </summary>
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Built on the first read and kept in the field for every later read.
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Teltarex.VsIde.AvrStudio.Debugging.TargetView.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string Unknown {
            // No culture is passed, so GetString uses the current UI culture.
            get { return ResourceManager.GetString("Unknown"); }
        }

        internal static string TargetProperties {
            get { return ResourceManager.GetString("TargetProperties"); }
        }
    }
}
