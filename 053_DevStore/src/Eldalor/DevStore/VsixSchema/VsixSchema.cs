using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Eldalor.DevStore.VsixSchema;

namespace Eldalor.DevStore.VsixSchema
{
	[Serializable]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/developer/vsx-schema/2010")]
	[GeneratedCode("xsd", "4.0.21006.1")]
	[DebuggerStepThrough]
	[XmlRootAttribute(Namespace = "http://schemas.microsoft.com/developer/vsx-schema/2010", IsNullable = false)]
	public class Vsix
	{
		public const string FileExtension = ".vsix";

		/// <summary>
		/// Simple metadata schema string mapped to the VSIX Gallery's CustomExtension Type attribute.
		/// Need it to use with DevStore data.
		/// </summary>
		public const string MetadataCustomType = "Eldalor.DevStore.Metadata";

		/// <summary>
		/// Custom type for full VSIX price, which can later be used for celebratory special offers.
		/// </summary>
		public const string MarketFullPriceCustomType = "Eldalor.DevStore.FullPrice";

		/// <summary>
		/// Custom type for major version update VSIX price. This represents the price that's charged 
		/// for new consumers or those upgrading a major version of the extension.
		/// </summary>
		public const string MarketUpgradePriceCustomType = "Eldalor.DevStore.UpgradePrice";

		public const string ManifestFileName = "extension.vsixmanifest";

		VsixIdentifier identifierField;

		VsixReference[] referencesField;

		VsixContent contentField;

		string versionField;

		static readonly TraceSource tracer = new TraceSource(typeof(Vsix).Namespace);

		internal static readonly XmlSerializer<Vsix> VsixSerializer = new XmlSerializer<Vsix>();

		/// <summary>
		/// Reads the VSIX metadata from a .vsix or extension.vsixmanifest file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		public static Vsix Read(string fileName)
		{
			if (System.IO.Path.GetExtension(fileName) == FileExtension)
			{
				using (var package = Package.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					return Read(package);
				}
			}
			else
			{
				using (var reader = new StreamReader(System.IO.File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)))
				{
					return Read(reader);
				}
			}
		}

		public static Vsix Read(byte[] bytes)
		{
			using (var stream = new MemoryStream(bytes))
			{
				return Read(stream);
			}
		}

		public static Vsix Read(Stream vsixStream)
		{
			if (vsixStream.CanSeek)
				vsixStream.Seek(0, SeekOrigin.Begin);

			using (var package = Package.Open(vsixStream, FileMode.Open, FileAccess.Read))
			{
				return Read(package);
			}
		}

		public static Vsix Read(Package vsixPackage)
		{
			var manifestPart =
				vsixPackage.GetParts().SingleOrDefault(
					part => part.Uri.OriginalString.EndsWith(ManifestFileName, StringComparison.OrdinalIgnoreCase));

			if (manifestPart == null)
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Package does not contain a VSIX extension manifest."));

			using (var stream = manifestPart.GetStream(FileMode.Open))
			using (var reader = new StreamReader(stream))
			{
				return Read(reader);
			}
		}

		/// <summary>
		/// Reads the VSIX metadata from a text reader.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <returns></returns>
		/// <exception cref="ArgumentNullException">Exception is thrown if reader is null</exception>
		/// <exception cref="ArgumentException">Exceptions is thrown if deserializing an invalid value
		/// includes an error description</exception>
		public static Vsix Read(TextReader reader)
		{
			try
			{
				var vsix = VsixSerializer.Deserialize(reader);

				if (!vsix.Identifier.HasValidVersion())
					throw new ArgumentException(string.Format(Properties.Resources.Vsix_InvalidVersion, vsix.Identifier.Version));

				var error = vsix.Identifier.SupportedProducts
					.EmptyIfNull()
					.OfType<IVsixVersionable>()
					.Where(x => !x.HasValidVersion())
					.Select(x => new ArgumentException(string.Format(Properties.Resources.Vsix_InvalidVersion, x.Version)))
					.FirstOrDefault();

				if (error != null)
					throw error;

				return vsix;
			}
			catch (InvalidOperationException ex)
			{
				throw new ArgumentException("Invalid XML input.", ex);
			}
			catch (XmlException ex)
			{
				throw new ArgumentException("Invalid XML input.", ex);
			}
		}

		/// <summary>
		/// Gets the metadata (string-keyed values) included in custom extensions.
		/// </summary>
		public virtual System.Collections.Generic.IEnumerable<string> Metadata
		{
			get
			{
				var metadata =
					Content.Items.EmptyIfNull()
							.OfType<VsixCustomExtension>()
							.Where(x => x.Type == MetadataCustomType && !string.IsNullOrEmpty(x.Value) && x.Value.Contains(":"))
							.Select(x => x.Value);

				return metadata;
			}
		}

		/// <summary>
		/// Gets the VSIX full price. Defaults to 0.
		/// </summary>
		public virtual decimal FullPrice
		{
			get
			{
				decimal price = 0;
				var priceExtension =
					Content.Items.EmptyIfNull()
							.OfType<VsixCustomExtension>()
							.FirstOrDefault(x => x.Type == MarketFullPriceCustomType);

				if (priceExtension == null)
					return price; // default to free gallery downloads

				if (!Decimal.TryParse(priceExtension.Value, out price))
					tracer.TraceInformation("Invalid price specified: {0}.", priceExtension.Value);

				return price;
			}
		}


		/// <summary>
		/// Gets the VSIX major version upgrade price. Defaults to 0.
		/// </summary>
		public virtual decimal UpgradePrice
		{
			get
			{
				decimal price = 0;
				var priceExtension =
					Content.Items.EmptyIfNull()
							.OfType<VsixCustomExtension>()
							.FirstOrDefault(x => x.Type == MarketUpgradePriceCustomType);

				if (priceExtension == null)
					return price; // default to free gallery downloads

				if (!Decimal.TryParse(priceExtension.Value, out price))
					tracer.TraceInformation("Invalid major version update price specified: {0}.", priceExtension.Value);

				return price;
			}
		}

		public Vsix()
		{
			this.References = new VsixReference[0];
			this.Content = new VsixContent();
		}

		public virtual VsixIdentifier Identifier
		{
			get { return this.identifierField; }
			set { this.identifierField = value; }
		}

		[XmlArrayItem("Reference", IsNullable = false)]
		public virtual VsixReference[] References
		{
			get { return this.referencesField; }
			set { this.referencesField = value; }
		}

		public virtual VsixContent Content
		{
			get { return this.contentField; }
			set { this.contentField = value; }
		}

		[XmlAttribute]
		public virtual string Version
		{
			get { return this.versionField; }
			set { this.versionField = value; }
		}
	}
}

public static class VsixExtensions
{
	public static void Save(this Vsix vsix, TextWriter writer)
	{
		Vsix.VsixSerializer.Serialize(writer, vsix);
	}

	/// <summary>
	/// Writes the vsix instance as an XmlSchema into a text file
	/// </summary>
	/// <param name="vsix">The vsix instance.</param>
	/// <param name="fileName">Name of the file.</param>
	public static void Save(this Vsix vsix, string fileName)
	{
		using (var writer = new StreamWriter(fileName, false))
		{
			vsix.Save(writer);
		}
	}

	public static bool HasValidVersion(this IVsixVersionable item)
	{
		System.Version version = null;
		return System.Version.TryParse(item.Version, out version);
	}

	public static Version GetVersion(this IVsixVersionable item)
	{
		return Version.Parse(item.Version);
	}
}

namespace Eldalor.DevStore.VsixSchema
{
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	[XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/developer/vsx-schema/2010")]
	[GeneratedCode("xsd", "4.0.21006.1")]
	public class VsixContent
	{
		object[] itemsField;

		ItemsChoiceType[] itemsElementNameField;

		public VsixContent()
		{
			this.Items = new object[0];
			this.ItemsElementName = new ItemsChoiceType[0];
		}

		[XmlChoiceIdentifier("ItemsElementName")]
		[XmlElement("Assembly", typeof(VsixAssembly))]
		[XmlElement("MefComponent", typeof(object))]
		[XmlElement("ProjectTemplate", typeof(object))]
		[XmlElement("VsPackage", typeof(object))]
		[XmlElement("ToolboxControl", typeof(object))]
		[XmlElement("CustomExtension", typeof(VsixCustomExtension))]
		[XmlElement("ItemTemplate", typeof(object))]
		public virtual object[] Items
		{
			get { return this.itemsField; }
			set { this.itemsField = value; }
		}

		[XmlIgnore]
		[XmlElement("ItemsElementName")]
		public virtual ItemsChoiceType[] ItemsElementName
		{
			get { return this.itemsElementNameField; }
			set { this.itemsElementNameField = value; }
		}
	}

	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	[XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/developer/vsx-schema/2010")]
	[GeneratedCode("xsd", "4.0.21006.1")]
	public class VsixCustomExtension
	{
		string typeField;

		XmlAttribute[] anyAttrField;

		string valueField;

		public VsixCustomExtension()
		{

			this.AnyAttr = new XmlAttribute[0];
		}

		[XmlAttribute]
		public virtual string Type
		{
			get { return this.typeField; }
			set { this.typeField = value; }
		}

		[XmlAnyAttributeAttribute]
		public virtual XmlAttribute[] AnyAttr
		{
			get { return this.anyAttrField; }
			set { this.anyAttrField = value; }
		}

		[XmlText]
		public virtual string Value
		{
			get { return this.valueField; }
			set { this.valueField = value; }
		}
	}
}
