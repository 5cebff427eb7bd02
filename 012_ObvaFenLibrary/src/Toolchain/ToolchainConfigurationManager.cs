/*
 * Parses a toolchain options XML template into a ToolchainConfiguration tree and caches one result
 * per provider id. GetConfiguration takes a shared lock and either returns a cached entry or
 * builds one through CreateConfiguration, which fetches the template text and passes it to the
 * string overload. That overload walks PropertyGroup elements depth first. Each group registers
 * itself, then its properties, then its nested groups, and each property is built from its
 * attributes before its own child properties are read. Nodes are linked both ways, through the
 * parent's lists and the Parent reference. They are also indexed flat by Id in the configuration's
 * two dictionaries, and because links are resolved against that index during the walk, a Link can
 * only name a property that appears earlier in document order.
 */
namespace ObvaFen.Library.Toolchain
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Xml.Linq;

	using ObvaFen.Extensibility.Toolchain;
	using ObvaFen.Framework;

	/// <summary>
	/// This class manages the compiler generated XML configuration that are generated.
	/// </summary>
	public static class ToolchainConfigurationManager
	{
		/// <summary>
		/// Keyed by the provider's GetId() value. Nothing removes entries, so a template is parsed
		/// once per id, and every caller gets the same mutable instance.
		/// </summary>
		private static readonly IDictionary<string, ToolchainConfiguration> ConfigurationCache = new Dictionary<string, ToolchainConfiguration>();

		/// <summary>
		/// Held for the whole parse in GetConfiguration, so a slow first load for one id also
		/// blocks lookups for every other id.
		/// </summary>
		private static readonly object SyncLock = new object();

		public static ToolchainConfiguration GetConfiguration(IToolchainOptionsXmlTemplateProvider provider)
		{
			// Declared outside the try so the catch can name the id; it stays null if GetId itself
			// throws.
			string id = null;
			try
			{
				lock (SyncLock)
				{
					id = provider.GetId();
					// Both lookups run under SyncLock, so no other thread can add this id between
					// the check and the read.
					if (ConfigurationCache.ContainsKey(id))
					{
						return ConfigurationCache[id];
					}

					ToolchainConfiguration configuration =
						CreateConfiguration(provider);
					// Stored only after a successful parse; if CreateConfiguration throws, nothing
					// is cached and the next call tries again.
					ConfigurationCache[id] = configuration;
					return configuration;
				}
			}
			catch (Exception ex)
			{
				// The new exception carries the caught exception's message and that exception's
				// own InnerException, not the caught exception itself.
				throw new ToolchainConfigurationCreationException(string.Format(CultureInfo.CurrentCulture, "Could not load the toolchain configuration settings for toolchain type {0}. {1}", id, ex.Message), ex.InnerException);
			}
		}

		/// <summary>
		/// Parses the provider's template on every call and never touches the cache;
		/// GetConfiguration is the cached entry point.
		/// </summary>
		public static ToolchainConfiguration CreateConfiguration(IToolchainOptionsXmlTemplateProvider templateProvider)
		{
			try
			{
				var configXml = templateProvider.GetTemplate();
				return CreateConfiguration(configXml);
			}
			catch (Exception e)
			{
				// The message embeds the caught exception's InnerException, which string.Format
				// renders as empty text when there is none.
				throw new ToolchainConfigurationCreationException(string.Format(CultureInfo.CurrentCulture, "Could not load the toolchain configuration settings {0}", e.InnerException));
			}
		}

		/// <summary>
		/// Construct the toolchain configuration from given XML string.
		/// </summary>
		/// <param name="toolchainConfigurationXml">The configuration XML.</param>
		/// <returns>An instance of <c>IToolchainConfiguration</c></returns>
		public static ToolchainConfiguration CreateConfiguration(string toolchainConfigurationXml)
		{
			// Filled in place by the recursive helpers below, which write into its Properties and
			// PropertyGroups dictionaries.
			ToolchainConfiguration configuration = new ToolchainConfiguration();

			// XDocument.Parse throws on malformed XML. Element returns null when the root has any
			// other name, such as <Toolchain>, and that case is reported below.
			XElement topLevelElement = XDocument.Parse(toolchainConfigurationXml).Element("ToolchainConfiguration");
			if (topLevelElement == null)
			{
				throw new ToolchainConfigurationCreationException(
					"Could not obtain root element for the Toolchain configuration.");
			}

			IEnumerable<XElement> propertyGroupElements = topLevelElement.Elements("PropertyGroup");
			// Only direct PropertyGroup children of the root are top level and get a null parent;
			// deeper groups are reached by recursion.
			propertyGroupElements.ToList().ForEach((propertyGroup) => ProcessPropertyGroupElement(configuration, propertyGroup, null));

			return configuration;
		}

		/// <summary>
		/// Processes a group's own properties before its child groups. A property in a child group
		/// can therefore link to the enclosing group's properties, but not the reverse.
		/// </summary>
		private static void ProcessPropertyGroupElement(
			ToolchainConfiguration configuration,
			XElement propertyGroupElement,
			ToolchainConfigurationPropertyGroup parentPropertyGroup)
		{
			// GroupAction falls back to an empty string when there is no Action attribute.
			ToolchainConfigurationPropertyGroup propertyGroup = new ToolchainConfigurationPropertyGroup
			{
				Id = propertyGroupElement.AttributeValue("Id"),
				Name = propertyGroupElement.AttributeValue("Name"),
				GroupAction = propertyGroupElement.OptionalAttributeValue("Action", string.Empty),
				Parent = parentPropertyGroup
			};

			// Top-level groups belong to no group's list and are reachable only through
			// configuration.PropertyGroups.
			if (parentPropertyGroup != null)
			{
				parentPropertyGroup.PropertyGroups.Add(propertyGroup);
			}

			// Handle canonical IDs bythis property group
			configuration.PropertyGroups[propertyGroup.Id] = propertyGroup;

			// Process the nested properties
			XElement propertiesElement = propertyGroupElement.Element("Properties");
			if (propertiesElement != null)
			{
				IEnumerable<XElement> propertyElements = propertiesElement.Elements("Property");
				if (propertyElements.FirstOrDefault() != null)
				{
					// Properties are added in document order, so the group's Properties list keeps
					// the XML order.
					propertyElements.ToList().ForEach((propertyElement) => ProcessPropertyElement(configuration, propertyElement, propertyGroup));
				}
			}

			// An nested property groups?
			propertyGroupElement.Elements("PropertyGroup").ToList().ForEach((childPropertyGroup) => ProcessPropertyGroupElement(configuration, childPropertyGroup, propertyGroup));
		}

		/// <summary>
		/// Handles a property placed directly in a group's Properties element. Its Parent is the
		/// group, and its children are read from a nested Properties wrapper.
		/// </summary>
		private static void ProcessPropertyElement(
			ToolchainConfiguration configuration,
			XElement propertyElement,
			ToolchainConfigurationPropertyGroup propertyGroup)
		{
			// Construct the property element first
			ToolchainConfigurationProperty property = (ConstructPropertyFromElement(configuration, propertyElement));
			property.Parent = propertyGroup;
			propertyGroup.Properties.Add(property);
			// Registered only after construction, so its own Link cannot point to itself. A later
			// duplicate Id replaces this table entry, while both nodes stay in their group's list.
			configuration.Properties[property.Id] = property;

			// Only at this first level do child properties sit inside a Properties wrapper;
			// ProcessChildPropertyElement reads Property elements directly.
			XElement childPropertiesElement = propertyElement.Element("Properties");
			if (childPropertiesElement != null)
			{
				IEnumerable<XElement> childPropertyElements = childPropertiesElement.Elements("Property");
				if (childPropertyElements.FirstOrDefault() != null)
				{
					childPropertyElements.ToList().ForEach((childPropertyElement) => ProcessChildPropertyElement(configuration, childPropertyElement, property));
				}
			}
		}

		/// <summary>
		/// Recurses to any depth. The Parent here is the owning property rather than a group.
		/// </summary>
		private static void ProcessChildPropertyElement(
			ToolchainConfiguration configuration,
			XElement propertyElement,
			ToolchainConfigurationProperty parentProperty)
		{
			// Construct the property element first
			ToolchainConfigurationProperty property = ConstructPropertyFromElement(configuration, propertyElement);
			property.Parent = parentProperty;
			parentProperty.Properties.Add(property);
			// Shares one flat table with top-level properties, so an Id reused at any depth hides
			// the earlier property from TryGetProperty.
			configuration.Properties[property.Id] = property;

			// Are there child properties?
			IEnumerable<XElement> childPropertyElements = propertyElement.Elements("Property");
			if (childPropertyElements.FirstOrDefault() != null)
			{
				childPropertyElements.ToList().ForEach((childPropertyElement) => ProcessChildPropertyElement(configuration, childPropertyElement, property));
			}
		}

		/// <summary>
		/// UiType has to be set before PopulateDefaultValues, because defaults are read differently
		/// for each UI type.
		/// </summary>
		private static ToolchainConfigurationProperty ConstructPropertyFromElement(ToolchainConfiguration configuration, XElement propertyElement)
		{
			// Absent optional attributes fall back to these defaults: Browsable true, the other
			// flags false and the text fields empty. UiType starts as None, so a property without
			// a Type attribute keeps it.
			ToolchainConfigurationProperty property = new ToolchainConfigurationProperty
			{
				Id = propertyElement.AttributeValue("Id"),
				DisplayName = propertyElement.AttributeValue("Name"),
				ReadOnly = propertyElement.OptionalAttributeValue("ReadOnly", false),
				RequiresQuotes = propertyElement.OptionalAttributeValue("RequiresQuotes", false),
				IgnoreInComputing = propertyElement.OptionalAttributeValue("IgnoreInComputing", false),
				Format = propertyElement.OptionalAttributeValue("Format", string.Empty),
				Action = propertyElement.OptionalAttributeValue("Action", string.Empty),
				Browsable = propertyElement.OptionalAttributeValue("Browsable", true),
				Computed = propertyElement.OptionalAttributeValue("Computed", false),
				ActionWrapPrefix = propertyElement.OptionalAttributeValue("ActionWrapPrefix", string.Empty),
				ActionWrapSuffix = propertyElement.OptionalAttributeValue("ActionWrapSuffix", string.Empty),
				UiType = ToolchainConfigurationUiType.None
			};

			// Extract the UI type
			GetToolchainConfigurationUiType(propertyElement, property);

			// Get the default value(s)
			PopulateDefaultValues(propertyElement, property);

			// Get the value options for combo box properties
			PopulateOptionValuesForComboboxProperty(propertyElement, property);

			// Populate the links if any
			PopulateLinks(configuration, propertyElement, property);
			return property;
		}

		private static void PopulateLinks(ToolchainConfiguration configuration, XElement propertyElement, ToolchainConfigurationProperty property)
		{
			string linkTo = propertyElement.OptionalAttributeValue("Link", null);
			if (linkTo != null)
			{
				// Only properties that are already registered are found, which means properties
				// earlier in the document. For example, Link="A" on B works only if A's element
				// comes before B's, and a group Id never matches.
				if (configuration.Properties.ContainsKey(linkTo))
				{
					property.Link = configuration.Properties[linkTo];
				}
				else
				{
					throw new ToolchainConfigurationCreationException(
						string.Format(
							CultureInfo.CurrentCulture,
							"The linked property id {0} was either not available/defined before {1} property",
							property.Id,
							linkTo));
				}
			}
		}

		/// <summary>
		/// Matches the Type attribute against ToolchainConfigurationUiType ignoring case, so
		/// Type="textbox" gives TextBox. A missing or empty attribute leaves None.
		/// </summary>
		private static void GetToolchainConfigurationUiType(XElement propertyElement, ToolchainConfigurationProperty property)
		{
			string uiType = propertyElement.OptionalAttributeValue("Type", null);
			if (!string.IsNullOrEmpty(uiType))
			{
				try
				{
					property.UiType =
						(ToolchainConfigurationUiType)
						Enum.Parse(typeof(ToolchainConfigurationUiType), uiType, true);
				}
				catch (Exception ex)
				{
					// An unrecognised name makes Enum.Parse throw, and that exception is kept as
					// the inner exception.
					throw new ToolchainConfigurationCreationException(
						string.Format(
							CultureInfo.CurrentCulture,
							"Could not obtain the UI type information for property id'{0}' in the GCC32 toolchain configuration file. Invalid UI type specified '{1}'",
							property.Id,
							uiType),
						ex);
				}
			}
		}

		/// <summary>
		/// List editors read child Value elements, the single-value types and None read the Value
		/// attribute, and GroupBox or any other type gets no defaults.
		/// </summary>
		private static void PopulateDefaultValues(XElement propertyElement, ToolchainConfigurationProperty property)
		{
			switch (property.UiType)
			{
				case ToolchainConfigurationUiType.StringListEditor:
				case ToolchainConfigurationUiType.FileListEditor:
				case ToolchainConfigurationUiType.FolderListEditor:
					GetDefaultValuesForListEditors(propertyElement, property);
					break;
				case ToolchainConfigurationUiType.TextBox:
				case ToolchainConfigurationUiType.CheckBox:
				case ToolchainConfigurationUiType.MultiLineTextBox:
				case ToolchainConfigurationUiType.ComboBox:
					string simpleValue = propertyElement.OptionalAttributeValue("Value", null);
					// Adds at most one default; the null fallback marks a missing attribute.
					if (simpleValue != null)
					{
						property.DefaultValues.Add(simpleValue);
					}
					break;
				case ToolchainConfigurationUiType.None:
					string defaultValue = propertyElement.OptionalAttributeValue("Value", null);
					if (defaultValue != null)
					{
						property.DefaultValues.Add(defaultValue);
					}
					break;
				case ToolchainConfigurationUiType.GroupBox:
				default:
					break;
			}
		}

		/// <summary>
		/// Reads ListValues/Value children in order and skips empty ones. For example, values "a",
		/// "" and "b" give the defaults ["a", "b"].
		/// </summary>
		private static void GetDefaultValuesForListEditors(XContainer propertyElement, ToolchainConfigurationProperty property)
		{
			XElement defaultValueListElement = propertyElement.Element("ListValues");
			if (defaultValueListElement != null)
			{
				IEnumerable<XElement> childElements = defaultValueListElement.Elements("Value");
				if (childElements.FirstOrDefault() != null)
				{
					childElements.Where((elem) => !string.IsNullOrEmpty(elem.Value)).Select((elem) => elem.Value).ForEach((value) => property.DefaultValues.Add(value));
				}
			}
		}

		/// <summary>
		/// Runs whatever the UiType is. Each Option element yields a Name from its text and an
		/// Action from its Action attribute.
		/// </summary>
		private static void PopulateOptionValuesForComboboxProperty(XContainer propertyElement, ToolchainConfigurationProperty property)
		{
			XElement optionValues = propertyElement.Element("Options");
			if (optionValues != null)
			{
				IEnumerable<XElement> elements = optionValues.Elements("Option");
				if (elements.FirstOrDefault() != null)
				{
					elements.Select((elem) => new Tuple<string, string>(elem.Value, elem.AttributeValue("Action"))).ForEach(
						(optionInfo) => property.OptionList.Add(new ToolchainConfigurationOptionInfo { Name = optionInfo.Item1, Action = optionInfo.Item2 }));
				}
			}
		}
	}

	/// <summary>
	/// This class stores the string representation and any formatting options
	/// that need to be used for the property values
	/// </summary>
	public class ToolchainConfigurationOptionInfo
	{
		public string Name { get; set; }

		public string Action { get; set; }
	}

	/// <summary>
	/// This class represents the toolchain configuration property as is specified in the configuration
	/// </summary>
	public class ToolchainConfigurationProperty : IToolchainConfigurationNode
	{
		/// <summary>
		/// All three lists start empty, so the parser can add to them without null checks.
		/// </summary>
		public ToolchainConfigurationProperty()
		{
			Properties = new List<ToolchainConfigurationProperty>();
			OptionList = new List<ToolchainConfigurationOptionInfo>();
			DefaultValues = new List<string>();
		}

		/// <summary>
		/// Gets the configuration-unique Id for this property.
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Gets the display name for this property in the property grid in IDE.
		/// </summary>
		public string DisplayName { get; set; }

		/// <summary>
		/// Set from the Type attribute; it decides how DefaultValues is filled.
		/// </summary>
		public ToolchainConfigurationUiType UiType { get; set; }

		/// <summary>
		/// Gets the string which specifies the action to be performed on the property value.
		/// </summary>
		public string Action { get; set; }

		/// <summary>
		/// Specifies whether the property is browsable by the project managers
		/// </summary>
		public bool Browsable { get; set; }

		public bool ReadOnly { get; set; }

		public bool RequiresQuotes { get; set; }

		public bool IgnoreInComputing { get; set; }

		/// <summary>
		/// Gets the format string that should be applied to this property's value.
		/// </summary>
		public string Format { get; set; }

		/// <summary>
		/// A Computed value is a read-only property that is computed from other options and can
		/// not be directly set.
		/// </summary>
		public bool Computed { get; set; }

		/// <summary>
		/// The setter is private, so the list instance stays fixed and only its contents change.
		/// </summary>
		public IList<ToolchainConfigurationProperty> Properties { get; private set; }

		/// <summary>
		/// The owning group for properties placed directly in a group, or the owning property for
		/// nested ones.
		/// </summary>
		public IToolchainConfigurationNode Parent { get; set; }

		/// <summary>
		/// The earlier-defined property named by the Link attribute; null when there is no Link
		/// attribute.
		/// </summary>
		public IToolchainConfigurationNode Link { get; set; }

		/// <summary>
		/// Unlike Properties and DefaultValues, this has a public setter, so the whole list can be
		/// replaced.
		/// </summary>
		public IList<ToolchainConfigurationOptionInfo> OptionList { get; set; }

		/// <summary>
		/// Holds at most one entry for single-value types and None, any number for list editors,
		/// and none for GroupBox.
		/// </summary>
		public IList<string> DefaultValues
		{
			get;
			private set;
		}

		/// <summary>
		/// Read from the ActionWrapPrefix and ActionWrapSuffix attributes; empty when absent.
		/// </summary>
		public string ActionWrapPrefix { get; set; }

		public string ActionWrapSuffix { get; set; }
	}

	/// <summary>
	/// This class represents the toolchain configuration property group
	/// </summary>
	public class ToolchainConfigurationPropertyGroup : IToolchainConfigurationNode
	{
		public ToolchainConfigurationPropertyGroup()
		{
			PropertyGroups = new List<ToolchainConfigurationPropertyGroup>();
			Properties = new List<ToolchainConfigurationProperty>();
		}

		/// <summary>
		/// Gets the canonical Id associated with <c>this</c> PropertyGroup
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Points to another group for nested groups, and is null for groups directly under the
		/// root.
		/// </summary>
		public IToolchainConfigurationNode Parent { get; set; }

		/// <summary>
		/// Gets the configuration-unique name of this group, displayed on the UI treeview
		/// </summary>
		public string Name { get; set; }

		public string GroupAction { get; set; }

		/// <summary>
		/// Child groups in document order; each child's Parent points back to this group.
		/// </summary>
		public IList<ToolchainConfigurationPropertyGroup> PropertyGroups { get; private set; }

		public IList<ToolchainConfigurationProperty> Properties { get; private set; }

		/// <summary>
		/// ProcessPropertyGroupElement never assigns these two, so they stay null after parsing.
		/// </summary>
		public string ActionWrapPrefix { get; set; }

		public string ActionWrapSuffix { get; set; }
	}
}
