namespace ObvaFen.Library.Toolchain
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Globalization;
    using ObvaFen.Extensibility.Toolchain;

    /// <summary>
    /// This class stores a list of toolchain properties and provides an interface to do operations on toolchain properties
    /// </summary>
    public class ToolchainProperties
    {
        #region Private Fields
        /// <summary>
        /// Toolchain properties dictionary
        /// </summary>
        private readonly IDictionary<string, IList<string>> _projectProperties =
            new Dictionary<string, IList<string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Replaceable properties dictionary
        /// </summary>
        private IDictionary<string, string> _replaceablePropertyDictionary;
        #endregion

        #region Public Events

        /// <summary>
        /// Raised after every successful SetProperty, with the id that was set; a handler that
        /// throws surfaces as the InvalidOperationException from SetProperty.
        /// </summary>
        public event EventHandler<ToolchainPropertyChangedEventArgs> ToolchainPropertyChanged;
        #endregion

        #region Public Attributes
        /// <value>Returns property identifiers in the form of list of strings</value>
        public IEnumerable<string> PropertyIds
        {
            // Keys compare case-insensitively, so two ids differing only in case name the same
            // property.
            get { return _projectProperties.Keys; }
        }
        #endregion

        #region Public Properties
        /// <value>Returns the entire project properties table in the form of a dictionary</value>
        public IDictionary<string, IList<string>> Properties
        {
            get
            {
                // The live dictionary is returned, not a copy; writing through it bypasses
                // SetProperty and raises no ToolchainPropertyChanged.
                return _projectProperties;
            }
        }

        public string ToolchainType
        {
            get; 
            private set;
        }

        /// <summary>
        /// May be null; group actions then skip replacement entirely, but PerformReplacement on a
        /// property value would throw.
        /// </summary>
        public IDictionary<string, string> ReplaceablePropertyDictionary
        {
            get
            {
                return _replaceablePropertyDictionary;
            }

            set
            {
                _replaceablePropertyDictionary = value;
            }
        }
        #endregion
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ToolchainProperties(IDictionary<string, string> replaceablePropertyDictionary)
        {
            _replaceablePropertyDictionary = replaceablePropertyDictionary;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This method is used to set the list of values associated with a toolchain property
        /// </summary>
        public void SetProperty(string propertyId, IList<string> propertyValues)
        {
            // Any failure, including one from a change handler, is rewrapped; the inner exception
            // passed on is the original's inner one, not the original itself.
            try
            {
                // Replaces any existing list for the id rather than merging into it.
                _projectProperties[propertyId] = propertyValues;

                if (ToolchainPropertyChanged != null)
                {
                    ToolchainPropertyChanged(this, new ToolchainPropertyChangedEventArgs(propertyId));
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, "Could not set the value of the toolchain property '{0}'. {1}", propertyId, e.Message), e.InnerException);
            }
        }

        /// <summary>
        /// Sets the value of a toolchain property with the given id
        /// </summary>
        /// <param name="propertyId">The id of the toolchain property whose value has to be set</param>
        /// <param name="propertyValue">The value of the toolchain property</param>
        public void SetProperty(string propertyId, string propertyValue)
        {
            // A single value is stored as a one-element list, which is what the TextBox, CheckBox
            // and ComboBox cases read as element zero.
            SetProperty(propertyId, new List<string>() { propertyValue });
        }

        /// <summary>
        /// This method is used to get the list of values associated with a toolchain property
        /// </summary>

        public IList<string> GetToolchainPropertyValue(string propertyId)
        {
            try
            {
                IList<string> value;
                // A missing id is an error here; use TryGetToolchainPropertyValue when absence is
                // normal.
                if (!_projectProperties.TryGetValue(propertyId, out value))
                {
                    throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, "Property id {0} does not exist in the project properties table.", propertyId));
                }

                return value;
            }
            catch(Exception e)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, "Could not get the value of the toolchain property '{0}'. {1}", propertyId, e.Message), e.InnerException);
            }
        }

        /// <summary>
        /// Tries to get the value of a toolchain property with the given id
        /// </summary>
        /// <param name="propertyId">The id of the toolchain property whose value has to be got</param>
        /// <param name="propertyValue">The value of the toolchain property</param>
        /// <returns>True if the toolchain property with the given property id was found and false otherwise</returns>
        public bool TryGetToolchainPropertyValue(string propertyId, out IList<string> propertyValue)
        {
            try
            {
                // A null id throws inside TryGetValue and is reported as not found.
                return _projectProperties.TryGetValue(propertyId, out propertyValue);
            }
            catch
            {
                propertyValue = null;
                return false;
            }
            
        }

        public bool TryGetReplaceablePropertyValue(string propertyId, out string propertyValue)
        {
            try
            {
                // Also returns false when the replacement dictionary itself is null.
                return _replaceablePropertyDictionary.TryGetValue(propertyId, out propertyValue);
            }
            catch
            {
                propertyValue = null;
                return false;
            }
        }

        /// <summary>
        /// Computes the output given a reference to a <see cref="IToolchainOptionsXmlTemplateProvider"/>.
        /// This method should mainly be used for user control integration into the IDE.
        /// </summary>
        /// <param name="propertyGroupId">The property group id for which computed output is to be generated</param>
        /// <param name="templateProvider">The toolchain settings factory to use</param>
        /// <param name="includeAll">Whether all properties have to be included, regardless of whether they would be ignored while computing the output for commandline</param>
        /// <returns>The computed output based on the toolchain settings xml template provided by <paramref name="templateProvider"/>.</returns>
        public string GetComputedOutput(string propertyGroupId, IToolchainOptionsXmlTemplateProvider templateProvider, bool includeAll)
        {
            ToolchainConfiguration toolchainConfiguration = ToolchainConfigurationManager.GetConfiguration(templateProvider);

            return GetComputedOutput(propertyGroupId, toolchainConfiguration, includeAll);
        }

        /// <summary>
        /// Computes the output given a reference to a <see cref="IToolchainOptionsXmlTemplateProvider"/>.
        /// This method should mainly be used for user control integration into the IDE.
        /// </summary>
        /// <param name="propertyGroupId">The property group id for which computed output is to be generated</param>
        /// <param name="templateProvider">The toolchain settings factory to use</param>
        /// <returns>The computed output based on the toolchain settings xml template provided by <paramref name="templateProvider"/>.</returns>
        public string GetComputedOutput(string propertyGroupId, IToolchainOptionsXmlTemplateProvider templateProvider)
        {
            ToolchainConfiguration toolchainConfiguration = ToolchainConfigurationManager.GetConfiguration(templateProvider);

            return GetComputedOutput(propertyGroupId, toolchainConfiguration, false);
        }

        /// <summary>
        /// Computes the output using the toolchain settings available in this Toolchain Properties
        /// </summary>
        /// <param name="configuration">The toolchain configuration or the template against which computation of the output has to be done</param>
        /// <returns>Returns the computed output based on the given settings</returns>
        internal string GetComputedOutput(string propertyGroupId, ToolchainConfiguration configuration, bool includeAll = false)
        {
            ToolchainConfigurationPropertyGroup propertyGroup;
            // Only the top group's children are walked; the top group's own properties are not
            // emitted, only its GroupAction.
            if (!configuration.PropertyGroups.TryGetValue(propertyGroupId, out propertyGroup))
            {
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, Resources.CouldNotFindPropertyGroupId, propertyGroupId));
            }

            StringBuilder actionBuilder = new StringBuilder();
            foreach (ToolchainConfigurationPropertyGroup childPropertyGroup in propertyGroup.PropertyGroups)
            {
                GetComputedOutput(configuration, childPropertyGroup, actionBuilder, includeAll);
            }
            // Runs after all children so the group action is appended at the end and replacements
            // cover the whole text built so far.
            PerformPropertyReplacementsForPropertyGroupComputedOutput(propertyGroup, ref actionBuilder);

            return actionBuilder.ToString();
        }

        /// <summary>
        /// Computes the output given a reference to a <see cref="IToolchainOptionsXmlTemplateProvider"/>.
        /// This method should mainly be used for user control integration into the IDE.
        /// </summary>
        /// <param name="propertyId">The property id for which computed output is to be generated</param>
        /// <param name="templateProvider">The toolchain settings factory to use</param>
        /// <returns>The computed output based on the toolchain settings xml template provided by <paramref name="templateProvider"/>.</returns>
        public string GetComputedOutputForPropertyId(string propertyId, IToolchainOptionsXmlTemplateProvider templateProvider)
        {
            ToolchainConfiguration toolchainConfiguration = ToolchainConfigurationManager.GetConfiguration(templateProvider);

            return GetActionValue(propertyId, toolchainConfiguration);
        }

        /// <summary>
        /// Computes the output given toolchain XML.
        /// </summary>
        /// <param name="propertyId">The property id for which computed output is to be generated</param>
        /// <param name="toolchainXml">The toolchain Xml to use for computed output</param>
        /// <returns>The computed output based on the toolchain settings xml template provided by <paramref name="toolchainXml"/>.</returns>
        public string GetComputedOutputForPropertyId(string propertyId, string toolchainXml)
        {
            ToolchainConfiguration toolchainConfiguration = ToolchainConfigurationManager.CreateConfiguration(toolchainXml);

            return GetActionValue(propertyId, toolchainConfiguration);
        }

        private void GetComputedOutput(ToolchainConfiguration configuration, ToolchainConfigurationPropertyGroup propertyGroup, StringBuilder actionBuilder, bool includeAll)
        {
            foreach (ToolchainConfigurationProperty specifiedProperty in propertyGroup.Properties)
            {
                string specifiedPropertyId = specifiedProperty.Id;
                // Resolved and formatted even for ignored properties; only the appending below
                // honours IgnoreInComputing.
                string actionValue = GetActionValue(specifiedPropertyId, configuration);
                
                if (String.IsNullOrEmpty(actionValue))
                {
                    // Properties producing no text add nothing, not even a separator space.
                    continue;
                }

                actionValue = PerformReplacement(actionValue);

                if (includeAll || !specifiedProperty.IgnoreInComputing)
                {
                    // Each value is followed by one space, so output carries a trailing space,
                    // e.g. "-O2 -Wall ".
                    actionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} ", actionValue);
                }
            }

            foreach (ToolchainConfigurationPropertyGroup childPropertyGroup in propertyGroup.PropertyGroups)
            {
                GetComputedOutput(configuration, childPropertyGroup, actionBuilder, includeAll);
            }
            // Nested groups append their group action after their children, and the whole
            // accumulated builder is rewritten each time.
            PerformPropertyReplacementsForPropertyGroupComputedOutput(propertyGroup, ref actionBuilder);
        }

        private void PerformPropertyReplacementsForPropertyGroupComputedOutput(ToolchainConfigurationPropertyGroup propertyGroup, ref StringBuilder actionBuilder)
        {
            if (_replaceablePropertyDictionary != null && !String.IsNullOrEmpty(propertyGroup.GroupAction))
            {
                // Padded with spaces on both sides so it does not fuse with neighbouring options.
                string action = String.Format(CultureInfo.InvariantCulture, " {0} ", propertyGroup.GroupAction);
                action = PerformReplacement(action);
                actionBuilder.Append(action);
                // Replaces the caller's builder with a new one; that is why it is passed by ref.
                PerformReplacementOnComputedOutput(ref actionBuilder, _replaceablePropertyDictionary);
            }
        }

        private string PerformReplacement(string actionValue)
        {
            // Keys are applied in dictionary order, so a value inserted by one key can itself be
            // replaced by a later key.
            foreach (KeyValuePair<string, string> replacableProperty in _replaceablePropertyDictionary)
            {
                string keyString = replacableProperty.Key;
                string propertyValue = replacableProperty.Value;
                if (actionValue.Contains(keyString))
                {
                    actionValue = actionValue.Replace(keyString, propertyValue);
                }
            }
            return actionValue;
        }

        private static void PerformReplacementOnComputedOutput(ref StringBuilder actionBuilder, IEnumerable<KeyValuePair<string,string>> replacableDictionary)
        {
            string actionValue = actionBuilder.ToString();
            foreach (KeyValuePair<string, string> replacableProperty in replacableDictionary)
            {
                string keyString = replacableProperty.Key;
                string propertyValue = replacableProperty.Value;
                if (actionValue.Contains(keyString))
                {
                    actionValue = actionValue.Replace(keyString, propertyValue);
                }
            }
            actionBuilder = new StringBuilder(actionValue);
        }

        private string GetActionValue(string propertyId, ToolchainConfiguration toolchainConfiguration)
        {
            string actionValue = string.Empty;

            ToolchainConfigurationProperty property;

            // The result is kept: a property found through a fallback but not valid still gets its
            // wrap prefix and suffix below.
            bool validProperty = toolchainConfiguration.TryGetProperty(propertyId, out property);

            if (property == null)
            {
                return string.Empty;
            }

            //Check if property has been linked with another property.
            if (property.Link != null && property.Link as ToolchainConfigurationProperty != null)
            {
                // Values are then read under the linked property's id, so both ids share one
                // stored value.
                property = property.Link as ToolchainConfigurationProperty;
                propertyId = property.Id;
            }

            //Skip the identification of value and the computation of the same since raw idl value is already present.
            if (property.Computed)
            {
               // Computed properties emit nothing, not even wrap text.
               return string.Empty;
            }

            IList<string> propertyValue;

            TryGetToolchainPropertyValue(propertyId, out propertyValue);

            bool isPropertyValueAvailable = propertyValue != null && propertyValue.Count > 0;

            // With no stored value the action stays empty but wrap prefix and suffix are still
            // applied.
            if (validProperty && isPropertyValueAvailable)
            {
                switch (property.UiType)
                {
                    case ToolchainConfigurationUiType.None:
                        {
                            // None returns early and so never gets wrap prefix or suffix.
                            return property.Action ?? string.Empty;
                        }

                    case ToolchainConfigurationUiType.CheckBox:
                        {
                            bool checkBoxCommandStatus;
                            // Anything other than "true" or "false" in any case emits nothing.
                            if (bool.TryParse(propertyValue[0], out checkBoxCommandStatus))
                            {
                                if (checkBoxCommandStatus)
                                {
                                    actionValue = property.Action ?? string.Empty;
                                }
                            }
                            break;
                        }
                    case ToolchainConfigurationUiType.ComboBox:
                        {
                            var valueAsString = propertyValue[0];
                            foreach (var comboBoxItem in property.OptionList)
                            {
                                if (string.Compare(comboBoxItem.Name, valueAsString, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    // A value matching no option name emits nothing.
                                    actionValue = comboBoxItem.Action ?? string.Empty;
                                    break;
                                }
                            }

                            break;
                        }
                    case ToolchainConfigurationUiType.TextBox:
                    case ToolchainConfigurationUiType.MultiLineTextBox:
                        {
                            string quote = property.RequiresQuotes ? "\"" : string.Empty;
                            var value = propertyValue[0];
                            if (!string.IsNullOrEmpty(value))
                            {
                                // Values already starting with a quote are not quoted again.
                                if (!string.IsNullOrEmpty(quote) && !value.StartsWith("\"", StringComparison.Ordinal))
                                {
                                    value = string.Format(CultureInfo.InvariantCulture, "{0}{1}{0}", quote, value);
                                }

                                actionValue = string.Format(CultureInfo.InvariantCulture, "{0}{1}", (property.Action ?? string.Empty), value);
                            }
                            break;
                        }
                    case ToolchainConfigurationUiType.StringListEditor:
                    case ToolchainConfigurationUiType.FileListEditor:
                    case ToolchainConfigurationUiType.FolderListEditor:
                        {
                            var actionBuilder = new StringBuilder();
                            string quote = property.RequiresQuotes ? "\"" : string.Empty;
                            foreach (var item in propertyValue)
                            {
                                // Every item gets the action, e.g. Action "-I", item "inc" with
                                // quotes gives -I"inc" followed by a space. Format is applied
                                // inside the quotes.
                                actionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}{2}{1} ", (property.Action ?? string.Empty), quote, !String.IsNullOrEmpty(property.Format) ? FormatValue(property.Format, item) : item);
                            }

                            actionValue = actionBuilder.ToString();
                            break;
                        }
                }
            }
            
            // Wrapping is applied even when the action value is empty.
            if (!string.IsNullOrEmpty(property.ActionWrapPrefix))
            {
                actionValue = property.ActionWrapPrefix + actionValue;
            }

            if (!string.IsNullOrEmpty(property.ActionWrapSuffix))
            {
                actionValue = actionValue + property.ActionWrapSuffix;
            }

            return actionValue;
        }

        /// <summary>
        /// Format is a comma-separated list of tags applied in order, each working on the result of
        /// the previous one. A tag that fails is reported and skipped, and later tags still run.
        /// </summary>
        internal static string FormatValue(string format, string item)
        {
            string formattedValue = item;

            // Tags are matched by Contains, so any tag text containing a keyword triggers it, and
            // commas cannot appear inside a tag argument.
            string[] formatTags = format.Split(',');
            foreach (var formatItem in formatTags)
            {
                try
                {
                    if (formatItem.Contains("MakeShortPath"))
                    {
                        formattedValue = PathConverter.GetShortPath(formattedValue);
                        continue;
                    }

                    if (formatItem.Contains("RemoveFirst:"))
                    {
                        var removeString = formatItem.Substring("RemoveFirst:".Length);

                        if (!formattedValue.Contains(removeString))
                        {
                            continue;
                        }

                        // Only strips the text when it is a leading prefix; "x" being found
                        // elsewhere is not enough.
                        if (formattedValue.Substring(0, removeString.Length) == removeString)
                        {
                            formattedValue = formattedValue.Substring(removeString.Length);
                        }

                        continue;
                    }

                    if (formatItem.Contains("RemoveLast:"))
                    {
                        var removeString = formatItem.Substring("RemoveLast:".Length);

                        if (!formattedValue.Contains(removeString))
                        {
                            continue;
                        }

                        // Only strips a trailing match, e.g. "lib.a" with RemoveLast:.a gives
                        // "lib".
                        var position = formattedValue.Length - removeString.Length;
                        if (formattedValue.Substring(position, removeString.Length) == removeString)
                        {
                            formattedValue = formattedValue.Substring(0, position);
                        }

                        continue;
                    }

                    if (formatItem.Contains("MultiplyLSBHexInto:"))
                    {
                        var prefix = formatItem.Substring("MultiplyLSBHexInto:".Length);

                        if (!String.IsNullOrEmpty(prefix))
                        {
                            long prefixHex = ConvertHexValueToLong(prefix);
                            formattedValue = formattedValue.Replace("0X", "0x");

                            // Everything from the first "0x" to the end is treated as the number;
                            // a value with no "0x" throws and is reported.
                            var valueToMultiplyWith = formattedValue.Substring(formattedValue.IndexOf("0x", StringComparison.Ordinal));

                            if (!String.IsNullOrEmpty(valueToMultiplyWith))
                            {
                                long valueToMultiplyWithHex = ConvertHexValueToLong(valueToMultiplyWith);
                                // Worked example: "0x10" with MultiplyLSBHexInto:0x2 gives "0x20".
                                // The result is lower-case hex without padding.
                                valueToMultiplyWithHex = valueToMultiplyWithHex*prefixHex;
                                formattedValue = formattedValue.Replace(formattedValue.Substring(formattedValue.IndexOf("0x", StringComparison.Ordinal)), string.Format(CultureInfo.InvariantCulture, "0x{0}", valueToMultiplyWithHex.ToString("x", CultureInfo.InvariantCulture)));
                            }
                        }

                        continue;
                    }

                    if (formatItem.Contains("AddLSBHexWith:"))
                    {
                        string prefix = formatItem.Substring("AddLSBHexWith:".Length);

                        if (!String.IsNullOrEmpty(prefix))
                        {
                            long prefixHex = ConvertHexValueToLong(prefix);
                            formattedValue = formattedValue.Replace("0X", "0x");

                            string addValue = formattedValue.Substring(formattedValue.IndexOf("0x", StringComparison.Ordinal));

                            if (!String.IsNullOrEmpty(addValue))
                            {
                                long valueToAddWithHex = ConvertHexValueToLong(addValue);
                                // Worked example: "0x10" with AddLSBHexWith:0x4 gives "0x14".
                                valueToAddWithHex = valueToAddWithHex + prefixHex;
                                formattedValue = formattedValue.Replace(formattedValue.Substring(formattedValue.IndexOf("0x", StringComparison.Ordinal)), string.Format(CultureInfo.InvariantCulture ,"0x{0}", valueToAddWithHex.ToString("x", CultureInfo.InvariantCulture)));
                            }
                        }

                        continue;
                    }

                    if (formatItem.Contains("RemoveSpaces"))
                    {
                        formattedValue = formattedValue.Replace(" ", string.Empty);
                        continue;
                    }

                    if (formatItem.Contains("ConditionalPrefix:"))
                    {
                        var fullConditionalPrefix = formatItem.Substring("ConditionalPrefix:".Length);

                        var regEx = new System.Text.RegularExpressions.Regex(@"\.*\?\?\.*");
                        // The tag must contain "??" exactly once, e.g. "^[0-9]??0x", meaning
                        // prefix "0x" when the value matches ^[0-9].
                        if (regEx.Matches(fullConditionalPrefix).Count != 1)
                        {
                            continue;
                        }
                        string[] prefixesArray = new string[1] { "??" };
                        string[] conditionalPrefix = fullConditionalPrefix.Split(prefixesArray, StringSplitOptions.None);
                        string regEx1 = conditionalPrefix[0];
                        string prefix = conditionalPrefix[1];

                        var prefixRegEx = new System.Text.RegularExpressions.Regex(regEx1);
                        if (prefixRegEx.IsMatch(formattedValue))
                        {
                            // The prefix is added when the pattern matches anywhere unless the
                            // pattern is anchored.
                            formattedValue = prefix + formattedValue;
                        }
                    }
                }
                catch(Exception e)
                {
                    var statusService = ObvaFen.Services.ATServiceProvider.StatusService;
                    // Only a warning is reported; formattedValue keeps whatever earlier tags
                    // produced.
                    if (statusService != null) statusService.ReportStatus(new ObvaFen.Services.Status(17000, ObvaFen.Services.StatusSeverity.Warning, "Invalid Toolchain Setting Value : " + item, e.InnerException));
                }
            }

            return formattedValue;
        }

        private static long ConvertHexValueToLong(string hexValue)
        {
            // we are standardising representation to the lower case as we do not have any specification, whether both may come or not.
            hexValue = hexValue.Replace("0X", "0x");
            hexValue = hexValue.Replace("0x", "");
            // Accepts "0x" or "0X" prefixes, or none; a result above long.MaxValue throws
            // OverflowException.
            return long.Parse(hexValue, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        #endregion
    }

    /// <summary>
    /// Event data for a changed toolchain property
    /// </summary>
    public class ToolchainPropertyChangedEventArgs : EventArgs
    {
        #region Private Fields

        private readonly string _propertyId;
        #endregion

        #region Public Properties

        public string PropertyId
        {
            get
            {
                return _propertyId;
            }
        }
        #endregion

        #region Public Constructor

        public ToolchainPropertyChangedEventArgs(string propertyId)
        {
            _propertyId = propertyId;
        }
        #endregion
    }
}
