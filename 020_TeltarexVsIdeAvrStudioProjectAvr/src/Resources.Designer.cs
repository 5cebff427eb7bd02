namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter {
	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Resources {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		internal Resources() {
		}
		
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to Invalid project name..
		/// </summary>
		internal static string InvalidProjectName {
			get {
				return ResourceManager.GetString("InvalidProjectName", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The location path is not valid..
		/// </summary>
		internal static string LocationPathInvalid {
			get {
				return ResourceManager.GetString("LocationPathInvalid", resourceCulture);
			}
		}
	}
}
