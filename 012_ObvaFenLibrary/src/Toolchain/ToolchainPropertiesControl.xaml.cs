namespace ObvaFen.Library.Toolchain {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Globalization;
    using System.Windows.Media;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Interaction logic for ToolchainPropertiesControl.xaml
    /// </summary>
    partial class ToolchainPropertiesControl : UserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolchainPropertiesControl"/> class.
        /// </summary>
        /// <param name="propertyGroup">The <see cref="ToolchainConfigurationPropertyGroup"/> for which the properties are being displayed</param>
        /// <param name="settingsEditor">The settings editor control managing the state of the UI</param>
        internal ToolchainPropertiesControl(ToolchainConfigurationPropertyGroup propertyGroup, IAvrToolchainSettingsEditor settingsEditor) {
            InitializeComponent();

            this._propertyGroup = propertyGroup;
            this._settingsEditor = settingsEditor;

            // Hooked before any controls exist; entries for resizing are recorded later by
            // Initialize.
            this.panelProperties.SizeChanged += OnPanelPropertiesSizeChanged;
        }

        /// <summary>
        /// Method that initialized the properties
        /// </summary>
        internal void Initialize() {
            // Controls are built here, not in the constructor, so callers can subscribe to the
            // output event first.
            this.AddToolchainProperties();
        }

        /// <summary>
        /// Gets a boolean indicating if this control supports computed properties display 
        /// </summary>
        internal bool SupportsPropertyGroupOutputDisplay {
            get { return _computedControl != null; }
        }

        /// <summary>
        /// An event that is fired when the output of this property group has changed
        /// </summary>
        internal event EventHandler<ToolchainPropertyGroupOutputChangedEventArgs> ToolchainPropertyGroupOutputChanged;

        /// <summary>
        /// Method that allows clients to update the representation of toolchain property group output
        /// </summary>
        /// <param name="outputAction">The updated representation of the command-line for the toolchain property group</param>
        internal void UpdateToolchainPropertyGroupOutput(string outputAction) {
            // An empty or null output leaves the previous text in place rather than clearing the
            // box.
            if (_computedControl != null && string.IsNullOrEmpty(outputAction) == false) {
                _computedControl.Text = outputAction;
            }
        }

        /// <summary>
        /// Property that vends the <see cref="ToolchainConfigurationPropertyGroup"/> associated with this control
        /// </summary>
        internal ToolchainConfigurationPropertyGroup PropertyGroup {
            get { return this._propertyGroup; }
        }

        /// <summary>
        /// Method to add the properties of the toolchain to the UI
        /// </summary>
        private void AddToolchainProperties() {
            // The navigation bar is added first so it docks above all property controls.
            this.AddNavigationBarControl();

            foreach (ToolchainConfigurationProperty property in this._propertyGroup.Properties) {
                AddProperty(property, this.panelProperties);
            }
        }

        /// <summary>
        /// Method to add a navigation bar control to the UI
        /// </summary>
        private void AddNavigationBarControl() {
            PropertyGroupNavigationBarControl navBarControl = new PropertyGroupNavigationBarControl();

            navBarControl.Margin = new System.Windows.Thickness(0, 0, 0, 4);
            navBarControl.NavigationTargetNode = this.PropertyGroup;

            DockPanel.SetDock(navBarControl, Dock.Top);
            this.panelProperties.Children.Add(navBarControl);
        }

        /// <summary>
        /// Adds a property to the UI
        /// </summary>
        /// <param name="property">The <see cref="ToolchainConfigurationProperty"/> being added to the UI</param>
        /// <param name="parentContainer">The parent container of this property</param>
        private void AddProperty(ToolchainConfigurationProperty property, DockPanel parentContainer) {
            UIElement newControl = null; ;
            switch (property.UiType) {
                case ToolchainConfigurationUiType.CheckBox:
                    newControl = AddCheckBox(property);
                    break;
                case ToolchainConfigurationUiType.TextBox:
                case ToolchainConfigurationUiType.MultiLineTextBox:
                    newControl = AddTextBox(property);
                    break;
                case ToolchainConfigurationUiType.ComboBox:
                    newControl = AddComboBox(property);
                    break;
                case ToolchainConfigurationUiType.StringListEditor:
                case ToolchainConfigurationUiType.FileListEditor:
                case ToolchainConfigurationUiType.FolderListEditor:
                    newControl = AddListEditor(property);
                    break;
                case ToolchainConfigurationUiType.GroupBox:
                    // Group boxes add themselves to the parent and recurse for their children, so
                    // nothing is docked here.
                    this.AddCompositeProperty(property, parentContainer);
                    newControl = null;
                    break;
            }

            // UI types not handled by the switch produce no control and are skipped.
            if (newControl != null) {
                DockPanel.SetDock(newControl, Dock.Top);
                parentContainer.Children.Add(newControl);
            }
        }

        /// <summary>
        /// Method to add a checkbox to the UI
        /// </summary>
        /// <param name="property">A <see cref="ToolchainConfigurationProperty"/> instance describing the checkbox</param>
        /// <returns>A panel containing the UI element that was added to the UI</returns>
        private Panel AddCheckBox(ToolchainConfigurationProperty property) {
            DockPanel dockPanel = new DockPanel();
            // LastChildFill off keeps the checkbox at its natural width on the left.
            dockPanel.LastChildFill = false;

            CheckBox checkBox = new CheckBox();
            checkBox.Margin = new Thickness(3, 0, 3, 0);
            checkBox.Content = property.DisplayName;

            bool isChecked = false;
            bool parsedState = false;
            IList<string> checkedState;
            // The checkbox takes a value only when the first stored entry parses as a boolean. A
            // missing value, an empty list, the text "null" or unparsable text all leave it in the
            // indeterminate state.
            if (_settingsEditor.TryGetPropertyValue(property.Id, out checkedState) &&
                checkedState != null &&
                checkedState.Count > 0 &&
                !checkedState[0].Equals("null") &&
                bool.TryParse(checkedState[0], out parsedState)) {
                isChecked = true;
            }

            // isChecked records whether parsing succeeded, not the checked state; the parsed value
            // itself is in parsedState.
            if (isChecked) {
                checkBox.IsChecked = parsedState;
            }
            else {
                // Indeterminate state marks a property with no usable stored value.
                checkBox.IsChecked = default(bool?);
            }

            checkBox.Tag = property.Id;

            this._settingsEditor.AddPropertyIdControlMapping(property.Id, checkBox);

            // Handlers are attached after the initial state is set, so loading the stored value
            // does not write it back or raise the output event. Returning to the indeterminate
            // state raises neither event, so that change is not stored.
            checkBox.Checked += OnCheckboxCheckedChanged;
            checkBox.Unchecked += OnCheckboxCheckedChanged;

            DockPanel.SetDock(checkBox, Dock.Left);

            dockPanel.Children.Add(checkBox);
            dockPanel.Margin = new Thickness(4, 4, 4, 4);

            return dockPanel;
        }

        /// <summary>
        /// Method to add a list editor control to the UI
        /// </summary>
        /// <param name="property">A <see cref="ToolchainConfigurationProperty"/> instance describing the editor box</param>
        /// <returns>A panel containing the UI element that was added to the UI</returns>
        private Panel AddListEditor(ToolchainConfigurationProperty property) {

            ToolchainPropertyListEditor listEditor = new ToolchainPropertyListEditor(property.UiType, property.DisplayName);

            IList<string> items;
            // An empty or missing list leaves the editor with its default items.
            if (_settingsEditor.TryGetPropertyValue(property.Id, out items) &&
                items != null &&
                items.Count > 0) {
                listEditor.Items = items;
            }

            listEditor.Tag = property.Id;

            this._settingsEditor.AddPropertyIdControlMapping(property.Id, listEditor);

            DockPanel dockPanel = new DockPanel {
                Children = { listEditor }
            };
            // Every list editor kind is recorded as StringListEditor so the resize handler gives
            // all of them the same width rule. Dictionary.Add throws if the same property id is
            // built twice in one control.
            this._propsToBeResized.Add(property.Id, ToolchainConfigurationUiType.StringListEditor);

            // Only user edits after this point are stored and reported.
            listEditor.ListItemsChanged += OnListItemsChanged;

            dockPanel.Margin = new Thickness(4, 4, 4, 4);

            return dockPanel;
        }

        /// <summary>
        /// Method to add a text box to the UI
        /// </summary>
        /// <param name="property">A <see cref="ToolchainConfigurationProperty"/> instance describing the textbox</param>
        /// <returns>A panel containing the UI element that was added to the UI</returns>
        private Panel AddTextBox(ToolchainConfigurationProperty property) {
            DockPanel dockPanel = new DockPanel();

            Label label = new Label();

            label.Margin = new Thickness(3, 0, 3, 0);
            // PadRight adds trailing spaces to 30 characters; a longer display name is not
            // truncated.
            label.Content = string.Format(CultureInfo.CurrentCulture, "{0}:", property.DisplayName).PadRight(30);

            DockPanel.SetDock(label, Dock.Left);
            dockPanel.Children.Add(label);

            string propertyValue = string.Empty;
            IList<string> propertyState;
            if (_settingsEditor.TryGetPropertyValue(property.Id, out propertyState) &&
                propertyState != null &&
                propertyState.Count > 0) {

                // The stored text "null" stands for no value and is overwritten with an empty
                // string in the list returned by the editor.
                if (propertyState[0].Equals("null")) {
                    propertyState[0] = string.Empty;
                }

                propertyValue = propertyState[0] ?? string.Empty;
            }

            TextBox textBox = new TextBox();
            textBox.Margin = new Thickness(3, 0, 3, 0);
            textBox.Text = propertyValue;

            if (property.UiType == ToolchainConfigurationUiType.MultiLineTextBox)
            {
                textBox.AcceptsReturn = true;
                textBox.TextWrapping = TextWrapping.Wrap;
                textBox.Height = 100;
                textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                textBox.HorizontalAlignment = HorizontalAlignment.Stretch;
                // Only multi-line boxes are resized with the panel; single-line boxes keep their
                // natural width. A repeated property id throws here.
                this._propsToBeResized.Add(property.Id, ToolchainConfigurationUiType.MultiLineTextBox);
            }

            textBox.IsReadOnly = property.ReadOnly;
            if (textBox.IsReadOnly) {
                textBox.Background = Brushes.LightGray;
            }

            textBox.Tag = property.Id;

            this._settingsEditor.AddPropertyIdControlMapping(property.Id, textBox);

            // If several properties are marked computed, the last one built becomes the computed
            // control.
            if (property.Computed) {
                _computedControl = textBox;
            }
            // Attached after Text is set so the initial value is not written back or reported as a
            // change.
            textBox.TextChanged += OnTextboxTextChanged;

            dockPanel.Margin = new Thickness(4, 4, 4, 4);
            dockPanel.Children.Add(textBox);

            return dockPanel;
        }

        /// <summary>
        /// Method to add a combo box to the UI
        /// </summary>
        /// <param name="property">A <see cref="ToolchainConfigurationProperty"/> instance describing the combo box</param>
        /// <returns>A panel containing the UI element that was added to the UI</returns>
        private Panel AddComboBox(ToolchainConfigurationProperty property) {
            DockPanel dockPanel = new DockPanel();

            Label label = new Label();

            label.Margin = new Thickness(3, 0, 3, 0);
            label.Content = string.Format(CultureInfo.CurrentCulture, "{0}:", property.DisplayName).PadRight(30);

            DockPanel.SetDock(label, Dock.Left);

            dockPanel.Children.Add(label);

            ComboBox comboBox = new ComboBox();

            comboBox.Margin = new Thickness(3, 0, 3, 0);
            comboBox.Tag = property.Id;

            this._settingsEditor.AddPropertyIdControlMapping(property.Id, comboBox);

            // Items are the option names, so the stored value must match a name exactly to be
            // selected.
            foreach (ToolchainConfigurationOptionInfo option in property.OptionList) {
                comboBox.Items.Add(option.Name);
            }

            IList<string> propertyState;
            // A stored value not among the option names leaves nothing selected instead of adding
            // an unknown item.
            if (_settingsEditor.TryGetPropertyValue(property.Id, out propertyState) &&
                propertyState != null &&
                propertyState.Count > 0 &&
                comboBox.Items.Contains(propertyState[0])) {
                comboBox.SelectedItem = propertyState[0];
            }

            dockPanel.Children.Add(comboBox);
            // Attached after the initial selection so loading does not fire a change.
            comboBox.SelectionChanged += this.OnComboboxSelectionChanged;

            dockPanel.Margin = new Thickness(4, 4, 4, 4);

            return dockPanel;
        }

        /// <summary>
        /// Adds a composite property UI
        /// </summary>
        /// <param name="property">A <see cref="ToolchainConfigurationProperty"/> instance describing the group box</param>
        /// <param name="parentContainer">The parent container of this property</param>
        private void AddCompositeProperty(ToolchainConfigurationProperty property, DockPanel parentContainer) {
            GroupBox groupBox = new GroupBox();

            groupBox.Margin = new Thickness(3);
            groupBox.Header = property.DisplayName;

            DockPanel.SetDock(groupBox, Dock.Top);
            parentContainer.Children.Add(groupBox);

            DockPanel dockPanel = new DockPanel();
            // With LastChildFill off, the last child keeps its natural size instead of filling the
            // rest of the group.
            dockPanel.LastChildFill = false;
            groupBox.Content = dockPanel;

            // Children dock inside the group's own panel, and nested groups recurse to any depth.
            foreach (ToolchainConfigurationProperty subProperty in property.Properties) {
                this.AddProperty(subProperty, dockPanel);
            }
        }

        /// <summary>
        /// Method to handle the selection of a combo box item
        /// </summary>
        /// <param name="sender">The combo box raising the event</param>
        /// <param name="e">Event args describing the event being raised</param>
        private void OnComboboxSelectionChanged(object sender, SelectionChangedEventArgs e) {
            ComboBox comboBox = sender as ComboBox;

            // Clearing the selection sets SelectedItem to null and is ignored, so the stored value
            // is not cleared.
            if (comboBox != null && comboBox.SelectedItem != null && comboBox.Tag is string) {

                this._settingsEditor.SetPropertyValue(comboBox, comboBox.SelectedItem.ToString());
                this.FireToolchainPropertyGroupOutputChanged();
            }

        }

        private void OnCheckboxCheckedChanged(object sender, RoutedEventArgs e) {
            CheckBox checkBox = sender as CheckBox;


            if (checkBox != null && checkBox.Tag is string) {
                // bool?.ToString gives "True" or "False", which bool.TryParse reads back on the
                // next load.
                _settingsEditor.SetPropertyValue(checkBox, checkBox.IsChecked.ToString());
                this.FireToolchainPropertyGroupOutputChanged();
            }
        }

        /// <summary>
        /// Method to handle changes to the text in a text box
        /// </summary>
        /// <param name="sender">The text box raising the event</param>
        /// <param name="e">Event args describing the event being raised</param>
        private void OnTextboxTextChanged(object sender, TextChangedEventArgs e) {
            TextBox textBox = sender as TextBox;

            if (textBox != null && textBox.Tag is string) {

                this._settingsEditor.SetPropertyValue(textBox, textBox.Text);

                // computed control does not know how to update itself - suppress firing change output
                // in this case
                if (sender != _computedControl)
                    this.FireToolchainPropertyGroupOutputChanged();
            }
        }

        /// <summary>
        /// Method to notify the client that a control contributing to the toolchain command-line
        /// has changed
        /// </summary>
        /// <param name="sender">The sender control</param>
        /// <param name="args">A <see cref="ListItemsChangedEventHandlerArgs"/> instance containing
        /// event information</param>
        private void OnListItemsChanged(object sender, ListItemsChangedEventHandlerArgs args) {

            ToolchainPropertyListEditor listEditor = sender as ToolchainPropertyListEditor;

            if (listEditor != null && listEditor.Tag is string) {

                this._settingsEditor.SetPropertyValue(listEditor, args.Items);
                this.FireToolchainPropertyGroupOutputChanged();
            }
        }

        /// <summary>
        /// Method to notify the UI that the containing panel has been resized
        /// </summary>
        /// <param name="sender">The sender control</param>
        /// <param name="e">A <see cref="SizeChangedEventArgs"/> instance containing
        /// event information</param>
        private void OnPanelPropertiesSizeChanged(object sender, SizeChangedEventArgs e) {
            // Runs on every size change of the panel, so list editors and multi-line text boxes
            // track the panel width. Entries are added only while controls are built, so resizing
            // never changes the set.
            foreach (KeyValuePair<string, ToolchainConfigurationUiType> prop in _propsToBeResized) {
                var uiElement = _settingsEditor.GetControlForPropertyId(prop.Key);
                if (uiElement != null) {
                    // A direct cast, so a mapped control that is not a FrameworkElement throws
                    // here.
                    FrameworkElement ctrl = (FrameworkElement)uiElement;

                    if (ToolchainConfigurationUiType.MultiLineTextBox == prop.Value)
                    {
                        // Multi-line text boxes take 70% of the new panel width; at 500 units wide
                        // that is 350.
                        ctrl.Width = (e.NewSize.Width * 70 / 100);
                    }
                    else if (ToolchainConfigurationUiType.StringListEditor == prop.Value)
                    {
                        // List editors take 90% of the new panel width; at 500 units wide that is
                        // 450. All list editor kinds are stored under StringListEditor, so this
                        // branch covers file and folder lists too.
                        ctrl.Width = (e.NewSize.Width * 90 / 100);
                    }

                    // Left alignment keeps the explicit width from being stretched or centred by
                    // the parent panel.
                    ctrl.HorizontalAlignment = HorizontalAlignment.Left;
                }
            }
        }

        /// <summary>
        /// Method to fire the ToolchainPropertyGroupOutputChanged event
        /// </summary>
        private void FireToolchainPropertyGroupOutputChanged() {
            if (ToolchainPropertyGroupOutputChanged != null) {
                // The event always carries this control's property group, not the control that
                // changed.
                ToolchainPropertyGroupOutputChanged(this, new ToolchainPropertyGroupOutputChangedEventArgs(this._propertyGroup));
            }
        }

        /// <summary>
        /// The computed control in which the computed toolchain action is to be displayed
        /// </summary>
        private TextBox _computedControl;

        /// <summary>
        /// The settings editor in which values are managed and persisted.
        /// </summary>
        private readonly IAvrToolchainSettingsEditor _settingsEditor;

        /// <summary>
        /// A dictionary mapping control ids with their ui type, to be used when resizing the control.
        /// </summary>
        private IDictionary<string, ToolchainConfigurationUiType> _propsToBeResized = new Dictionary<string, ToolchainConfigurationUiType>();

        /// <summary>
        /// The toolchain property group that is for which this control is vending UI
        /// </summary>
        private readonly ToolchainConfigurationPropertyGroup _propertyGroup;
    }
}
