using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Framework;

namespace ObvaFen.Library.Toolchain
{
	/// <summary>
	/// Manages the conversion of the project properties to and from XML
	/// </summary>
	public static class ToolchainProjectPropertyManager
	{
		/// <summary>
		/// Gets the default project property XML based on the configured default values for the properties
		/// </summary>
		/// <param name="templateProvider">The template provider.</param>
		/// <returns></returns>
		/// <exception cref="ToolchainPropertyCreationException" />
		public static string GetDefaultProjectPropertyXml(IToolchainOptionsXmlTemplateProvider templateProvider)
		{
			try
			{
				ToolchainConfiguration configuration = ToolchainConfigurationManager.GetConfiguration(templateProvider);

				XDocument xdoc = new XDocument();
				XElement toolchainElement = new XElement(templateProvider.GetId());

				xdoc.Add(toolchainElement);

				// Only top-level groups start the walk, because CreateXmlWithPropertyGroup
				// descends into child groups itself; starting from every group would write nested
				// properties twice.
				configuration.PropertyGroups.Values.Where(propGroup => propGroup.Parent == null)
					.ForEach(topLevelPropertyGroup => CreateXmlWithPropertyGroup(topLevelPropertyGroup, toolchainElement));

				return xdoc.ToString();
			}
			catch (Exception exception)
			{
				// Only the inner exception of the caught one is kept, so a failure with no inner
				// exception loses its stack here; the message comes from the caught exception.
				throw new ToolchainPropertyCreationException(
					string.Format(CultureInfo.CurrentCulture, "Failed to get the default {0} toolchain settings. {1}", templateProvider.GetId().ToUpper(CultureInfo.CurrentCulture), exception.Message), exception.InnerException);
			}
		}

		static string GetPropertyXml(ToolchainProperties projectProperties, IToolchainOptionsXmlTemplateProvider templateProvider, IEnumerable<string> propertyIdsToWriteOut)
		{
			XDocument xdoc = new XDocument();

			ToolchainConfiguration configuration = ToolchainConfigurationManager.GetConfiguration(templateProvider);

			XElement toolchainElement = new XElement(templateProvider.GetId());
			xdoc.Add(toolchainElement);

			foreach (string propertyId in propertyIdsToWriteOut)
			{
				IList<string> propertyValueList = projectProperties.GetToolchainPropertyValue(propertyId);
				CreateXmlWithProjectProperty(propertyId, propertyValueList, configuration, toolchainElement);
			}
			// Every '$' in the output becomes "%24", including ones in ordinary values, for
			// example "a$b" is written as "a%24b".
			return ReplaceMSBuildFlags(xdoc.ToString());
		}

		private static string ReplaceMSBuildFlags(string Data)
		{
			//'$' is used as a frame boarder in the projectxml.
			//But as per http://stackoverflow.com/questions/39443365/escaping-dollar-character-before-it-gets-transformed-into-msbuild-property-valu$
			//$ is considered for Preprocessing and we need to replace using '%24'
			return Data.Replace("$", "%24");
		}

		/// <summary>
		/// Gets the project properties defined by the passed XML.
		/// </summary>
		/// <param name="toolchainProjectPropertiesXml">The toolchain project properties XML.</param>
		/// <param name="templateProvider">The template provider.</param>
		/// <param name="replaceablePropertyDictionary">The set of replaceable property values.</param>
		/// <returns>
		/// The project properties object representing the values in the XML.
		/// </returns>
		public static ToolchainProperties GetProjectProperties(string toolchainProjectPropertiesXml, IToolchainOptionsXmlTemplateProvider templateProvider, IDictionary<string, string> replaceablePropertyDictionary)
		{
			ToolchainConfiguration configuration = ToolchainConfigurationManager.GetConfiguration(templateProvider);

			return CreateToolchainProperties(toolchainProjectPropertiesXml, replaceablePropertyDictionary, configuration);
		}

		/// <summary>
		/// Gets the project properties representing the default.
		/// </summary>
		/// <param name="templateProvider">The template provider.</param>
		/// <returns>
		/// The default project properties
		/// </returns>
		public static ToolchainProperties GetProjectProperties(IToolchainOptionsXmlTemplateProvider templateProvider)
		{
			// An empty string makes CreateToolchainProperties skip parsing, so every property
			// takes its configured default.
			return GetProjectProperties(string.Empty, templateProvider, new Dictionary<string, string>());
		}

		/// <summary>
		/// Creates the toolchain properties.
		/// 
		/// This method is internal so the configuration can be modified for testing
		/// </summary>
		/// <param name="toolchainProjectPropertiesXml">The toolchain project properties XML.</param>
		/// <param name="replaceablePropertyDictionary">The replaceable property dictionary.</param>
		/// <param name="configuration">The configuration.</param>
		/// <returns>The properties object representing the XML</returns>
		/// <exception cref="ToolchainPropertyCreationException"></exception>
		internal static ToolchainProperties CreateToolchainProperties(string toolchainProjectPropertiesXml, IDictionary<string, string> replaceablePropertyDictionary, ToolchainConfiguration configuration)
		{
			XDocument xdocProjectProperties = null;

			// Null or empty XML is treated as "nothing stored" rather than as a parse error.
			if (!string.IsNullOrEmpty(toolchainProjectPropertiesXml))
			{
				try
				{
					xdocProjectProperties = XDocument.Parse(toolchainProjectPropertiesXml);
				}
				catch
				{
					// Any parse failure becomes this exception, and the original parse error is
					// not attached.
					throw new ToolchainPropertyCreationException(String.Format(CultureInfo.CurrentCulture, Resources.CouldNotReadToolchainSettingsFromProjectFile));
				}
			}

			ToolchainProperties projectProperties = new ToolchainProperties(replaceablePropertyDictionary);

			// Every group is visited here, including child groups that are also reached through
			// their parent, so a nested property can be loaded more than once; SetProperty
			// receives the same value each time.
			configuration.PropertyGroups.Values.ForEach(propGroup => LoadProjectPropertiesFromPropertyGroups(propGroup, xdocProjectProperties, projectProperties));

			return projectProperties;
		}

		/// <summary>
		/// Gets the value needed to store or update the project properties.
		/// This means that only the values that are actually different than
		/// the default are returned
		/// </summary>
		/// <param name="actualProperties">The actual properties.</param>
		/// <param name="templateProvider">The template provider.</param>
		/// <returns>The XML representing the given project properties</returns>
		public static string GetModifiedPropertyXml(ToolchainProperties actualProperties, IToolchainOptionsXmlTemplateProvider templateProvider)
		{
			// Defaults are rebuilt from the configuration each call, with an empty replaceable
			// dictionary, so computed defaults keep their unsubstituted text during this
			// comparison.
			IEnumerable<string> modifiedProperties = GetModifiedPropertyNames(GetProjectProperties(templateProvider), actualProperties);
			return GetPropertyXml(actualProperties, templateProvider, modifiedProperties);
		}
		/// <summary>
		/// Creates the XML with property group.
		/// </summary>
		/// <param name="propertyGroup">The property group.</param>
		/// <param name="elementParent">The element parent.</param>
		static void CreateXmlWithPropertyGroup(ToolchainConfigurationPropertyGroup propertyGroup, XContainer elementParent)
		{
			// Properties of a group are written before those of its child groups, all as flat
			// siblings under the same parent element.
			propertyGroup.Properties.ForEach(property => CreateXmlWithProperty(property, elementParent));
			propertyGroup.PropertyGroups.ForEach(propertyGroupChild => CreateXmlWithPropertyGroup(propertyGroupChild, elementParent));
		}

		/// <summary>
		/// Creates the XML with property.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <param name="elementParent">The element parent.</param>
		private static void CreateXmlWithProperty(ToolchainConfigurationProperty property, XContainer elementParent)
		{
			SetPropertyValue(property.Id, property.UiType, property.DefaultValues, elementParent);
			property.Properties.ForEach(propertyChild => CreateXmlWithProperty(propertyChild, elementParent));
		}

		/// <summary>
		/// Creates the XML for a project property.
		/// </summary>
		/// <param name="propertyId">The property id.</param>
		/// <param name="propertyValues">The property values.</param>
		/// <param name="configuration">The configuration.</param>
		/// <param name="elementParent">The element parent.</param>
		private static void CreateXmlWithProjectProperty(string propertyId, IList<string> propertyValues, ToolchainConfiguration configuration, XContainer elementParent)
		{
			ToolchainConfigurationProperty configProperty;

			// Ids not in the configuration are silently left out of the output.
			if (configuration.TryGetProperty(propertyId, out configProperty))
			{
				SetPropertyValue(propertyId, configProperty.UiType, propertyValues, elementParent);
			}
		}

		/// <summary>
		/// Sets the property value.
		/// </summary>
		/// <param name="propertyId">The property id.</param>
		/// <param name="propertyValues">The property values.</param>
		/// <param name="configType">Type of the config.</param>
		/// <param name="elementParent">The element parent.</param>
		private static void SetPropertyValue(string propertyId, ToolchainConfigurationUiType configType, IList<string> propertyValues, XContainer elementParent)
		{
			switch (configType)
			{
				case ToolchainConfigurationUiType.TextBox:
				case ToolchainConfigurationUiType.CheckBox:
				case ToolchainConfigurationUiType.ComboBox:
					XElement elemPropertyValue;

					// An empty first value writes an empty element instead of an element holding
					// an empty string; only the first value is kept for single-value types.
					if (propertyValues.Count() > 0 && !string.IsNullOrEmpty(propertyValues[0]))
					{
						// Only spaces are trimmed; tabs and newlines stay.
						elemPropertyValue = new XElement(propertyId, propertyValues[0].TrimStart(' ').TrimEnd(' '));
					}
					else
					{
						elemPropertyValue = new XElement(propertyId);
					}

					elementParent.Add(elemPropertyValue);
					break;

				case ToolchainConfigurationUiType.StringListEditor:
				case ToolchainConfigurationUiType.FileListEditor:
				case ToolchainConfigurationUiType.FolderListEditor:
					XElement elemPropertyListValues = new XElement("ListValues");
					XElement elemProperty = new XElement(propertyId, elemPropertyListValues);

					// The ListValues wrapper is written even for an empty list so the reader sees
					// the property as present and does not fall back to its defaults.
					if (propertyValues.Count() > 0)
					{
						propertyValues.ForEach(value => elemPropertyListValues.Add(new XElement("Value", value)));
					}

					elementParent.Add(elemProperty);
					break;

				case ToolchainConfigurationUiType.None:
					//Don't need to write out anything for this.
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Gets the modified property names.
		/// Only property names that are different than the default are listed
		///
		/// This is to keep the size of the XML down and not store properties that
		/// are not modified
		/// </summary>
		/// <param name="defaultToolchainProperties">The default toolchain properties.</param>
		/// <param name="modifiedToolchainProperties">The modified toolchain properties.</param>
		/// <returns></returns>
		private static IEnumerable<string> GetModifiedPropertyNames(ToolchainProperties defaultToolchainProperties, ToolchainProperties modifiedToolchainProperties)
		{
			foreach (KeyValuePair<string, IList<string>> currentPropertyPair in modifiedToolchainProperties.Properties)
			{
				IList<string> currentValue = currentPropertyPair.Value;

				// Only check property values that are valid
				if ((currentValue.Count <= 0) || (currentValue[0] != null && !currentValue[0].Equals("null")))
				{
					// Trimming writes back into the caller's lists, so the properties passed in
					// are changed in place before comparison.
					TrimValue(currentValue);

					IList<string> defaultValue;

					// If it doesn't exist in the default
					if (!defaultToolchainProperties.TryGetToolchainPropertyValue(currentPropertyPair.Key, out defaultValue))
					{
						// It needs to be saved
						defaultValue = new List<string>();
					}

					TrimValue(defaultValue);

					// Comparison is ordinal, order sensitive and case sensitive; reordering a list
					// counts as a change.
					if (!DoListsMatch(currentValue, defaultValue))
					{
						yield return currentPropertyPair.Key;
					}
				}
			}

			// Nothing to do
			yield break;
		}


		private static void TrimValue(IList<string> currentValue)
		{
			for (int currentValueIndex = 0; currentValueIndex < currentValue.Count; currentValueIndex++)
			{
				currentValue[currentValueIndex] = currentValue[currentValueIndex].TrimStart(' ').TrimEnd(' ');
			}
		}

		/// <summary>
		/// Determines whether the lists match in order and content
		/// </summary>
		/// <param name="first">The first.</param>
		/// <param name="second">The second.</param>
		/// <returns>
		///   <c>true</c> if the lists match; otherwise, <c>false</c>.
		/// </returns>
		private static bool DoListsMatch(IList<string> first, IList<string> second)
		{
			// Equal references, including both null, match without comparing contents.
			if (first == second)
			{
				return true;
			}

			if (first.Count != second.Count)
			{
				return false;
			}

			return !first.Where((element, index) => element != second[index]).Any();
		}

		/// <summary>
		/// Loads the project properties from property groups.
		/// </summary>
		/// <param name="propertyGroup">The property group.</param>
		/// <param name="xdocProjectProperties">The Xdoc of project properties.</param>
		/// <param name="projectProperties">The project properties.</param>
		private static void LoadProjectPropertiesFromPropertyGroups(ToolchainConfigurationPropertyGroup propertyGroup, XDocument xdocProjectProperties, ToolchainProperties projectProperties)
		{
			propertyGroup.Properties.ForEach(property => LoadProjectPropertiesFromProperty(property, xdocProjectProperties, projectProperties));
			propertyGroup.PropertyGroups.ForEach(propGroup => LoadProjectPropertiesFromPropertyGroups(propGroup, xdocProjectProperties, projectProperties));
		}

		/// <summary>
		/// Loads the project properties from a property.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <param name="xdocProjectProperties">The Xdoc of project properties.</param>
		/// <param name="projectProperties">The project properties.</param>
		private static void LoadProjectPropertiesFromProperty(ToolchainConfigurationProperty property, XDocument xdocProjectProperties, ToolchainProperties projectProperties)
		{
			AddPropertyValue(property, xdocProjectProperties, projectProperties);
			property.Properties.ForEach(childProperty => LoadProjectPropertiesFromProperty(childProperty, xdocProjectProperties, projectProperties));
		}

		private static void AddPropertyValue(ToolchainConfigurationProperty property, XDocument xdocProjectProperties, ToolchainProperties projectProperties)
		{
			string propertyId = property.Id;
			IList<string> currentValues = new List<string>();
			XNamespace xnamespace = XNamespace.None;
			IEnumerable<XElement> elemProperty = null;

			if (xdocProjectProperties != null && xdocProjectProperties.Root != null)
			{
				// Child names are built in the root's namespace, so a document whose root carries
				// a default namespace still matches by local name.
				xnamespace = xdocProjectProperties.Root.Name.Namespace;
				//The query is to make the namespace be relativeto the root for  Xdoc
				elemProperty = xdocProjectProperties.Descendants(xnamespace + propertyId);
			}

			if (elemProperty != null && elemProperty.FirstOrDefault() != null)
			{
				XElement currentElement = elemProperty.First();
				switch (property.UiType)
				{
					case ToolchainConfigurationUiType.TextBox:
					case ToolchainConfigurationUiType.CheckBox:
					case ToolchainConfigurationUiType.ComboBox:
						currentValues.Add(currentElement.Value);
						break;

					case ToolchainConfigurationUiType.StringListEditor:
					case ToolchainConfigurationUiType.FileListEditor:
					case ToolchainConfigurationUiType.FolderListEditor:
						XElement elemPropertyListValues = currentElement.Element(xnamespace + "ListValues");

						if (elemPropertyListValues != null)
						{
							IEnumerable<XElement> elemPropertyListValuesCollection = elemPropertyListValues.Elements(xnamespace + "Value");

							if (elemPropertyListValuesCollection.Count() > 0)
							{
								// Empty Value elements are dropped, so a list stored as empty
								// entries reads back as a shorter list than was written.
								IEnumerable<string> propertyValues = elemPropertyListValuesCollection.Where(valueElement => !string.IsNullOrEmpty(valueElement.Value)).Select(valueElement => valueElement.Value);

								if (property.Computed)
								{
									// For computed properties each list entry that is a key in the
									// replaceable dictionary is swapped for its mapped value;
									// entries that are not keys pass through unchanged.
									propertyValues = propertyValues.Select(value => projectProperties.ReplaceablePropertyDictionary.ContainsKey(value) ? projectProperties.ReplaceablePropertyDictionary[value] : value);
								}
								propertyValues.ForEach(currentValues.Add);
							}
						}

						break;

					case ToolchainConfigurationUiType.None:
						string currentValue = currentElement.Value;

						// A None property is never written by SetPropertyValue, so a value here
						// only comes from XML produced elsewhere; computed ones are still
						// substituted.
						if (property.Computed && projectProperties.ReplaceablePropertyDictionary.ContainsKey(currentElement.Value))
						{
							currentValue = projectProperties.ReplaceablePropertyDictionary[currentElement.Value];
						}

						currentValues.Add(currentValue);
						break;

					default:
						break;
				}
			}
			// Don't have a value in the xml so should set it to the default value.
			else if (property.DefaultValues != null && property.DefaultValues.Count > 0)
			{
				IEnumerable<string> propertyValues;

				if (property.Computed)
				{
					// Defaults of computed properties get the same substitution as stored values,
					// so a placeholder default such as a key in the dictionary resolves the same
					// way either way.
					propertyValues = property.DefaultValues.Select(value => projectProperties.ReplaceablePropertyDictionary.ContainsKey(value) ? projectProperties.ReplaceablePropertyDictionary[value] : value);
				}
				else
				{
					propertyValues = property.DefaultValues;
				}

				propertyValues.ForEach(currentValues.Add);
			}
			// Should always be present with an empty value even if there is no default.

			projectProperties.SetProperty(propertyId, currentValues);
		}
	}
}
