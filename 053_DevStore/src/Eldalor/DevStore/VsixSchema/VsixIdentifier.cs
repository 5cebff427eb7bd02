/*
 * Classes that the XmlSerializer maps onto the identifier part of a VSIX manifest in the 2010
 * schema namespace. The supported products list holds two element kinds that share
 * IVsixVersionable, so a caller can read each version without knowing which kind it has.
 */
using System;
using System.Xml.Serialization;

namespace Eldalor.DevStore.VsixSchema
{
	/// <summary>
	/// An element of the manifest that carries a version.
	/// </summary>
	public interface IVsixVersionable
	{
		string Version { get; }
	}

	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/developer/vsx-schema/2010")]
	public class VsixIdentifier : IVsixVersionable
	{
		public virtual string Name { get; set; }

		public virtual string Version { get; set; }

		public virtual string Description { get; set; }

		/// <summary>
		/// Elements named "VisualStudio" become VsixVisualStudio and those named "IsolatedShell"
		/// become VsixIsolatedShell, which is why the list is an object array.
		/// </summary>
		[XmlArrayItem("VisualStudio", typeof(VsixVisualStudio), IsNullable = false)]
		[XmlArrayItem("IsolatedShell", typeof(VsixIsolatedShell), IsNullable = false)]
		public virtual object[] SupportedProducts { get; set; }
	}

	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/developer/vsx-schema/2010")]
	public class VsixVisualStudio : IVsixVersionable
	{
		/// <summary>
		/// Here Version is an XML attribute of the product element, not a child element as in
		/// VsixIdentifier.
		/// </summary>
		[XmlAttribute]
		public virtual string Version { get; set; }
	}

	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/developer/vsx-schema/2010")]
	public class VsixIsolatedShell : IVsixVersionable
	{
		[XmlAttribute]
		public virtual string Version { get; set; }
	}

	/// <summary>
	/// With no members, nothing inside this element is kept when it is read.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/developer/vsx-schema/2010")]
	public class VsixReference
	{
	}

	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/developer/vsx-schema/2010")]
	public class VsixAssembly
	{
	}

	[Serializable]
	[XmlType(Namespace = "http://schemas.microsoft.com/developer/vsx-schema/2010", IncludeInSchema = false)]
	public enum ItemsChoiceType
	{
		Assembly,
		CustomExtension,
		ItemTemplate,
		MefComponent,
		ProjectTemplate,
		ToolboxControl,
		VsPackage,
	}
}
