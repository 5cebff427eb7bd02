namespace ObvaFen.Library.Toolchain
{
	/// <summary>
	/// Defines all the constants required for reading and writing the configuration XML.
	/// </summary>
	/// <example> For the file snippet:
	/// <PropertyGroup Id="Build" Name="Build">
	///     <Properties>
	///       <Property Id="OutputDirectory" Name="Output directory include" Type="folderlist" Value="%24(ProjectDir)/Debug/./" />
	///     </Properties>
	/// </PropertyGroup>
	/// Can be represented as follows:
	/// OutputDirectory Constant for 'Id' in Property element
	/// Output directory include - Constant for 'Name' in Property element
	/// folderlist - Constant for 'Type' attribute (Since it is a list of folders)
	/// (%24) is the shellexpression for $(ProjectDir). The expression will be completely expanded when the 'Value' in Property element is mapped to the UI. 
	/// </example> 
	internal static class ToolChainConfigurationElements
	{
		//Root Node
		internal const string ToolChainConfiguration = "ToolchainConfiguration";

		//PropertyGroup element
		internal const string PropertyGroupElement = "PropertyGroup";
		/// <summary>
		/// Property and PropertyGroup both use "Id" and "Name", so the element name decides which
		/// one is meant.
		/// </summary>
		internal const string PropertyGroupIdAttribute = "Id";
		internal const string PropertyGroupNameAttribute = "Name";
		/// <summary>
		/// Shares the name "Action" with the Property attribute below, so look at the element
		/// before reading it.
		/// </summary>
		internal const string PropertyGroupActionAttribute = "Action";

		//Properties element
		internal const string PropertiesElement = "Properties";

		//Property element
		internal const string PropertyElement = "Property";
		internal const string PropertyIdAttribute = "Id";
		internal const string PropertyNameAttribute = "Name";
		internal const string PropertyTypeAttribute = "Type";
		/// <summary>
		/// Browsable, ReadOnly and RequiresQuotes hold per-property flags read from the XML, unlike
		/// Value, which holds the setting itself.
		/// </summary>
		internal const string PropertyBrowsableAttribute = "Browsable";
		internal const string PropertyValueAttribute = "Value";
		internal const string PropertyReadOnlyAttribute = "ReadOnly";
		internal const string PropertyRequiresQuotesAttribute = "RequiresQuotes";
		/// <summary>
		/// Both this and Format are attribute names, even though they lack the Attribute suffix.
		/// </summary>
		internal const string PropertyIgnoreInComputing = "IgnoreInComputing";
		internal const string PropertyFormat = "Format";
		internal const string PropertyComputedAttribute = "Computed";
		internal const string PropertyActionAttribute = "Action";

		//ListValues element
		internal const string PropertyListValuesElement = "ListValues";
		/// <summary>
		/// "Value" is both a Property attribute and the element for each ListValues entry, so the
		/// same name is used in two places.
		/// </summary>
		internal const string PropertyValueElement = "Value";

		//Properties link element
		internal const string PropertyLinkAttribute = "Link";

		//Wrapper Elements
		internal const string PropertyActionWrapPrefix = "ActionWrapPrefix";
		/// <summary>
		/// Used with ActionWrapPrefix so a value can be wrapped on both sides.
		/// </summary>
		internal const string PropertyActionWrapSuffix = "ActionWrapSuffix";

		// options
		internal const string PropertyOptionsElement = "Options";
		/// <summary>
		/// One Option element per choice inside Options.
		/// </summary>
		internal const string PropertyOptionElement = "Option";
	}
}
