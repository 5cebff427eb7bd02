/*
 * Builds a tree of toolchain property groups from a configuration created from
 * ToolchainData.ToolchainTemplateProvider. It keeps one ToolchainPropertiesControl per group id
 * and docks the selected group's control into panelPropertiesEditor. Individual property controls
 * are tied to property ids through AddPropertyIdControlMapping. Edits made through
 * SetPropertyValue go straight into ToolchainData, and then every output display is refreshed.
 * UpdateToolchainData walks the id-to-control map and copies each control's current value into
 * ToolchainData according to the property's UI type; GetToolchainSettingsToSave runs it before
 * producing XML. ToolchainData must be assigned before LoadToolchainSettings or any value method
 * runs, because they all dereference it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using ObvaFen.Framework;

using Microsoft.VisualStudio.VSHelp;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace ObvaFen.Library.Toolchain
{
    /// <summary>
    /// Interaction logic for AvrToolchainSettingsEditorControl.xaml
    /// </summary>
    internal partial class AvrToolchainSettingsEditorControl : UserControl, IAvrToolchainSettingsEditor
    {
        #region Data members

        /// <summary>
        /// Keyed by property group id with case-insensitive comparison. It holds at most one
        /// control per group; entries are added only in ProcessPropertyGroup and are cleared on
        /// every load.
        /// </summary>
        private readonly IDictionary<string, ToolchainPropertiesControl> _propertyControls = new Dictionary<string, ToolchainPropertiesControl>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Forward half of a two-way map between property ids and their editing controls.
        /// AddPropertyIdControlMapping keeps both halves in step, and UpdateToolchainData iterates
        /// this half.
        /// </summary>
        private readonly IDictionary<string, UIElement> _propertyIdToControlLookup = new Dictionary<string, UIElement>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Reverse half, keyed by the control instance with no custom comparer. SetPropertyValue
        /// uses it to find which property an edited control belongs to.
        /// </summary>
        private readonly IDictionary<UIElement, string> _controlToPropertyIdLookup = new Dictionary<UIElement, string>();
        /// <summary>
        /// Maps a property group id to an enabled flag. ProcessPropertyGroup and
        /// ComputeControlStatus only read it, and LoadToolchainSettings does not clear it, so flags
        /// survive a reload.
        /// </summary>
        private readonly IDictionary<string, bool> _controlStatusToPropertyIdLookup = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The properties control currently shown in panelPropertiesEditor. It is null until the
        /// first tree selection.
        /// </summary>
        private UIElement _currentPropertyControl;
        private BitmapImage _imagePropertyGroupRoot;
        private BitmapImage _imagePropertyGroup;
        #endregion

        #region IAvrToolchainSettingsEditor members

        public void AddPropertyIdControlMapping(string propertyId, UIElement propertyControl)
        {
            // Indexer assignment means a repeated id or control replaces the earlier entry instead
            // of throwing.
            this._propertyIdToControlLookup[propertyId] = propertyControl;
            this._controlToPropertyIdLookup[propertyControl] = propertyId;
        }

        public UIElement GetControlForPropertyId(string propertyId)
        {
            // Throws KeyNotFoundException for an unregistered id; TryGetControlForPropertyId is
            // the non-throwing form.
            return this._propertyIdToControlLookup[propertyId];
        }

        public bool TryGetControlForPropertyId(string propertyId, out UIElement propertyControl)
        {
            return this._propertyIdToControlLookup.TryGetValue(propertyId, out propertyControl);
        }

        public string GetPropertyIdForControl(UIElement propertyControl)
        {
            return this._controlToPropertyIdLookup[propertyControl];
        }

        public bool TryGetPropertyIdForControl(UIElement propertyControl, out string propertyId)
        {
            return this._controlToPropertyIdLookup.TryGetValue(propertyControl, out propertyId);
        }

        public void SetPropertyValue(UIElement propertyControl, IList<string> propertyValues)
        {
            string propertyId;
            // Controls that were never registered are ignored and no value is written.
            if (this.TryGetPropertyIdForControl(propertyControl, out propertyId))
            {
                this.ToolchainData.SetPropertyValue(propertyId, propertyValues);
                // Recomputes the output of every group that supports output display, not only the
                // group that owns this property.
                this.DisplayPropertyGroupComputedOutput();
            }
        }

        public void SetPropertyValue(UIElement propertyControl, string propertyValue)
        {
            string propertyId;
            if (this.TryGetPropertyIdForControl(propertyControl, out propertyId))
            {
                // A single value is stored as a one-element list, so single and multi-valued
                // properties share one storage shape.
                this.ToolchainData.SetPropertyValue(propertyId, new List<string>() { propertyValue });
                this.DisplayPropertyGroupComputedOutput();
            }
        }

        public bool TryGetPropertyValue(string propertyId, out IList<string> propertyValues)
        {
            return this.ToolchainData.TryGetToolchainPropertyValue(propertyId, out propertyValues);
        }

        #endregion

        #region Construction

        internal AvrToolchainSettingsEditorControl()
        {
            this.InitializeComponent();
            // Both icons are loaded once here and then shared by every tree header that
            // GetTreeHeader builds.
            _imagePropertyGroupRoot = new BitmapImage(new Uri("../../Resources/ProjectPropertyGroup.png", UriKind.Relative));
            _imagePropertyGroup = new BitmapImage(new Uri("../../Resources/ProjectPropertyGroupChild.png", UriKind.Relative));

            // Starts empty; onHelpRequest passes whatever value is current to the help service.
            this.F1Keyword = string.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Source and sink of all property values. The load, update, set and output methods all
        /// dereference it without a null check.
        /// </summary>
        internal ToolchainData ToolchainData { get; set; }

        #endregion

        //---------------------------------

        #region Methods

        /// <summary>
        /// Loads the build settings.
        /// </summary>
        internal void LoadToolchainSettings()
        {
            // Populate the tree with a ProjectPropertyGroup 
            // This contains the field names and UI controls
            this.treeViewPropertyGroups.Items.Clear();
            // Stale controls and mappings from an earlier load are dropped so the rebuild starts
            // empty.
            this._propertyControls.Clear();
            this._propertyIdToControlLookup.Clear();
            this._controlToPropertyIdLookup.Clear();

            // The tree must be filled before the selection step, which looks items up by index.
            // LastSelection is not reset, so a reload reselects the previously chosen group where
            // it can.
            AddPropertyGroupsToTree();
            this.MakeTreeviewItemSelection();
        }

        /// <summary>
        /// Updates the toolchain data.
        /// </summary>
        internal void UpdateToolchainData()
        {
            // Property metadata is read from this configuration so each control's value can be
            // converted according to its UiType.
            var toolchainConfiguration = ToolchainConfigurationManager.GetConfiguration(this.ToolchainData.ToolchainTemplateProvider);

            // Visits every registered property; ApplyChangesToProjectProperties skips properties
            // that carry no value or that the configuration does not know.
            this._propertyIdToControlLookup.ForEach(propertyIdControlPair =>
                this.ApplyChangesToProjectProperties(propertyIdControlPair.Key, propertyIdControlPair.Value, toolchainConfiguration));
        }

        /// <summary>
        /// Adds the property groups to tree.
        /// </summary>
        private void AddPropertyGroupsToTree()
        {
            // For each of the topLevelSettings add a TreeViewItem
            var toolchainConfiguration = ToolchainConfigurationManager.CreateConfiguration(this.ToolchainData.ToolchainTemplateProvider);

            // Only root groups (Parent null) start the recursion; ProcessPropertyGroup reaches all
            // their descendants.
            toolchainConfiguration.PropertyGroups.Values.Where(propGroup => propGroup.Parent == null)
                .ForEach(topLevelPropertyGroup => ProcessPropertyGroup(topLevelPropertyGroup, null));

            // Runs once all properties controls exist, so each one that supports it gets its
            // initial computed output.
            this.DisplayPropertyGroupComputedOutput();

            // Expand all the items
            foreach (TreeViewItem tvi in this.treeViewPropertyGroups.Items)
            {
                // Only top-level items are expanded here; nested items keep the TreeViewItem
                // default.
                tvi.IsExpanded = true;
            }
        }

        private string LastSelection { get; set; }

        /// <summary>
        /// Searches only top-level items and their direct children for LastSelection, and a later
        /// match overwrites an earlier one. Example: LastSelection "b" matching child 2 of top item
        /// 1, whose id is "B", gives selection 1 and exactLocation 2, so Items[1].Items[2] is
        /// selected. An id that matches nothing, or lies deeper, leaves selection at -1, which
        /// becomes 0.
        /// </summary>
        private void MakeTreeviewItemSelection()
        {
            // Make a selection in the treeview
            string lastSelection = LastSelection;
            if (this.treeViewPropertyGroups.Items.Count > 0)
            {
                int selection = -1;
                int exactLocation = -1;

                if (lastSelection != null)
                {
                    this.treeViewPropertyGroups.Items.Cast<TreeViewItem>().ForEach(treeViewItem =>
                    {
                        // Top-level ids are compared case-sensitively here, unlike the
                        // case-insensitive child comparison below.
                        if (((ToolchainConfigurationPropertyGroup)treeViewItem.Tag).Id.Equals(lastSelection))
                        {
                            selection = this.treeViewPropertyGroups.Items.IndexOf(treeViewItem);
                        }

                        ((ToolchainConfigurationPropertyGroup)treeViewItem.Tag).PropertyGroups.ForEach(propertyGroup =>
                        {
                            if (propertyGroup.Id.Equals(lastSelection, StringComparison.OrdinalIgnoreCase))
                            {
                                selection = this.treeViewPropertyGroups.Items.IndexOf(treeViewItem);
                                // The child index in PropertyGroups equals the TreeViewItem child
                                // index because ProcessPropertyGroup adds child items in that same
                                // order.
                                exactLocation = ((ToolchainConfigurationPropertyGroup)treeViewItem.Tag).PropertyGroups.IndexOf(propertyGroup);
                            }
                        });
                    });
                }

                // No match, or no saved selection, falls back to the first top-level item.
                if (selection < 0)
                {
                    selection = 0;
                }

                if (exactLocation >= 0)
                {
                    // Select the sub item
                    ((TreeViewItem)((TreeViewItem)(treeViewPropertyGroups.Items[selection])).Items[exactLocation]).IsSelected = true;
                }
                else
                {
                    ((TreeViewItem)(treeViewPropertyGroups.Items[selection])).IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Asks ToolchainData for each capable control's group output by group id and pushes it
        /// into that control. This is called after loads and after every SetPropertyValue.
        /// </summary>
        public void DisplayPropertyGroupComputedOutput()
        {
            // The controls that show the toolchain property group output
            var controlsNeedingOuputDisplay =
                this._propertyControls.Values.Where(control => control.SupportsPropertyGroupOutputDisplay);

            // Process all the controls that require output display
            controlsNeedingOuputDisplay.ForEach(propertiesControl =>
            {
                string propertyGroupOutput = this.ToolchainData.GetComputedOutput(propertiesControl.PropertyGroup.Id);
                propertiesControl.UpdateToolchainPropertyGroupOutput(propertyGroupOutput);
            });
        }

        /// <summary>
        /// For each stored flag whose id has a properties control, it finds the top-level tree item
        /// tagged with that same group object and sets both IsEnabled and IsExpanded to the flag.
        /// Only top-level items are searched.
        /// </summary>
        public void ComputeControlStatus()
        {
            // KeyValuePair<PropertyId, ControlState >
            this._controlStatusToPropertyIdLookup.ForEach(kvp =>
            {
                // Any exception is swallowed per entry, so one failing id does not stop the
                // remaining entries from being applied.
                try
                {
                    // Find the corresponding property control corresponding to the property id in the kvp.Key
                    if (this._propertyControls.ContainsKey(kvp.Key))
                    {
                        foreach (TreeViewItem tvi in this.treeViewPropertyGroups.Items)
                        {
                            // Tag is typed object, so == is a reference comparison with the group
                            // instance stored by GetTreeViewItem.
                            if (tvi.Tag != null && tvi.Tag == this._propertyControls[kvp.Key].PropertyGroup)
                            {
                                tvi.IsEnabled = kvp.Value;
                                tvi.IsExpanded = kvp.Value;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Processes the property group.
        /// </summary>
        /// <param name="propertyGroup">The property group.</param>
        /// <param name="treeViewItemParent">The node.</param>
        private void ProcessPropertyGroup(ToolchainConfigurationPropertyGroup propertyGroup, TreeViewItem treeViewItemParent)
        {
            // Get the TreeViewItem with the corresponding header
            TreeViewItem treeViewItem = this.GetTreeViewItem(propertyGroup);
            // Root groups become top-level items and can receive a stored enabled flag; child
            // items get no flag of their own.
            if (treeViewItemParent == null)
            {
                if(this._controlStatusToPropertyIdLookup.ContainsKey(propertyGroup.Id))
                {
                    // We are looking at a top level PropertyGroup, so we need to potentially change the
                    // control state for it (enabled/disabled)

                    treeViewItem.IsEnabled = this._controlStatusToPropertyIdLookup[propertyGroup.Id];
                }


                this.treeViewPropertyGroups.Items.Add(treeViewItem);
            }
            else
            {
                treeViewItemParent.Items.Add(treeViewItem);
            }

            // Create the controls associated with the PropertyGroup
            if (!this._propertyControls.ContainsKey(propertyGroup.Id))
            {
                ToolchainPropertiesControl control = this.CreatePropertyControl(propertyGroup);
                this._propertyControls.Add(propertyGroup.Id, control);
            }

            // Recursive call to process the children of this node
            propertyGroup.PropertyGroups.ForEach(propertyGroupChild => ProcessPropertyGroup(propertyGroupChild, treeViewItem));
        }

        /// <summary>
        /// Gets the tree view item.
        /// </summary>
        /// <param name="propertyGroup">The property group.</param>
        /// <returns>TreeViewItem</returns>
        private TreeViewItem GetTreeViewItem(ToolchainConfigurationPropertyGroup propertyGroup)
        {
            // Tag carries the group so the selection handler, the selection restore and
            // ComputeControlStatus can map an item back to its group.
            TreeViewItem treeViewItem = new TreeViewItem();
            treeViewItem.Header = this.GetTreeHeader(propertyGroup);
            treeViewItem.Tag = propertyGroup;
            return treeViewItem;
        }

        /// <summary>
        /// Creates the property control.
        /// </summary>
        /// <param name="propertyGroup">The property group.</param>
        /// <returns>ToolchainPropertiesControl</returns>
        private ToolchainPropertiesControl CreatePropertyControl(ToolchainConfigurationPropertyGroup propertyGroup)
        {
            // The editor passes itself so the properties control can call back through
            // IAvrToolchainSettingsEditor.
            ToolchainPropertiesControl toolchainPropertiesControl = new ToolchainPropertiesControl(propertyGroup, this);
            // Subscribing before Initialize means any output change raised during initialization
            // already reaches OnToolchainPropertyGroupOutputChanged.
            toolchainPropertiesControl.ToolchainPropertyGroupOutputChanged += this.OnToolchainPropertyGroupOutputChanged;
            toolchainPropertiesControl.Initialize();         
            return toolchainPropertiesControl;
        }

        /// <summary>
        /// Treeview item selection changed handler.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event Arguments.</param>
        private void treeViewPropertyGroups_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Items that are not TreeViewItems, or whose Tag is not a property group, are ignored.
            TreeViewItem treeViewItem = this.treeViewPropertyGroups.SelectedItem as TreeViewItem;
            if (treeViewItem != null)
            {
                ToolchainConfigurationPropertyGroup propertyGroup = treeViewItem.Tag as ToolchainConfigurationPropertyGroup;
                if (propertyGroup != null)
                {
                    this.DisplayPropertiesForSelectedPropertyGroup(propertyGroup);
                }
            }
        }

        /// <summary>
        /// Displays the properties for selected node.
        /// </summary>
        /// <param name="propertyGroup">The selected property group.</param>
        private void DisplayPropertiesForSelectedPropertyGroup(ToolchainConfigurationPropertyGroup propertyGroup)
        {
            // Recorded even when the group has no control, so MakeTreeviewItemSelection can
            // restore it after a reload.
            this.LastSelection = propertyGroup.Id;
            if (this._propertyControls.ContainsKey(propertyGroup.Id))
            {
                ToolchainPropertiesControl propertiesControl = this._propertyControls[propertyGroup.Id];
                // Reselecting the current group skips the swap; adding an element that is already
                // a child of the panel would make WPF throw.
                if (propertiesControl != this._currentPropertyControl)
                {
                    if (this._currentPropertyControl != null)
                    {
                        // The panel holds at most one properties control at a time.
                        this.panelPropertiesEditor.Children.Remove(this._currentPropertyControl);
                    }

                    this.panelPropertiesEditor.Children.Add(propertiesControl);
                    this._currentPropertyControl = propertiesControl;
                }
            }
        }

        /// <summary>
        /// Applies the property value.
        /// </summary>
        /// <param name="propertyId">The property id.</param>
        /// <param name="control">The control.</param>
        /// <param name="toolchainConfiguration">The toolchain configuration.</param>
        private void ApplyChangesToProjectProperties(string propertyId, UIElement control, ToolchainConfiguration toolchainConfiguration)
        {
            ToolchainConfigurationProperty property;
            // Properties unknown to the configuration are left untouched in ToolchainData.
            if (toolchainConfiguration.TryGetProperty(propertyId, out property))
            {
                switch (property.UiType)
                {
                    // UI types that don't contain actual values with associated property it
                    case ToolchainConfigurationUiType.GroupBox:
                        break;

                    // UI types which are associated with values
                    case ToolchainConfigurationUiType.CheckBox:
                        CheckBox checkbox = control as CheckBox;
                        // The as-casts skip a control whose actual type does not match the
                        // declared UiType, leaving the stored value unchanged.
                        if (checkbox != null)
                        {
                            string propertyValue = string.Empty;

                            // A set nullable bool converts to "True" or "False", which becomes the
                            // stored string.
                            string isChecked = checkbox.IsChecked.ToString();
                            propertyValue = isChecked.Equals("null", StringComparison.OrdinalIgnoreCase) ? "false" : isChecked;
                            this.ToolchainData.SetPropertyValue(propertyId, propertyValue);
                        }
                        break;

                    case ToolchainConfigurationUiType.ComboBox:
                        ComboBox comboBox = control as ComboBox;
                        // With no selection, the previously stored value is kept.
                        if (comboBox != null && comboBox.SelectedItem != null)
                        {
                            this.ToolchainData.SetPropertyValue(propertyId, comboBox.SelectedItem.ToString());
                        }
                        break;

                    case ToolchainConfigurationUiType.TextBox:
                    case ToolchainConfigurationUiType.MultiLineTextBox:
                        TextBox textBox = control as TextBox;
                        if (textBox != null)
                        {
                            // Text is stored exactly as typed, including an empty string.
                            this.ToolchainData.SetPropertyValue(propertyId, textBox.Text);
                        }

                        break;

                    case ToolchainConfigurationUiType.StringListEditor:
                    case ToolchainConfigurationUiType.FileListEditor:
                    case ToolchainConfigurationUiType.FolderListEditor:
                        ToolchainPropertyListEditor listEditor = control as ToolchainPropertyListEditor;
                        if (listEditor != null)
                        {
                            // List editors store their whole item list as a multi-valued property.
                            this.ToolchainData.SetPropertyValue(propertyId, listEditor.Items);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Called when toolchain property group output changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ToolchainPropertyGroupOutputChangedEventArgs"/> instance containing the event data.</param>
        private void OnToolchainPropertyGroupOutputChanged(object sender, ToolchainPropertyGroupOutputChangedEventArgs args)
        {
            // The output shown belongs to the parent group when the parent is a property group,
            // otherwise to the changed group itself. Example: a change in child X of root R
            // refreshes R's control. The indexer below throws if that group has no control.
            ToolchainConfigurationPropertyGroup propertyGroup = null;
            if (args.PropertyGroup.Parent != null)
            {
                propertyGroup = args.PropertyGroup.Parent as ToolchainConfigurationPropertyGroup;
            }

            if (propertyGroup == null)
            {
                propertyGroup = args.PropertyGroup;
            }

            ToolchainPropertiesControl propertiesControl = this._propertyControls[propertyGroup.Id];
            if (propertiesControl.SupportsPropertyGroupOutputDisplay)
            {
                string propertyGroupOutput = this.ToolchainData.GetComputedOutput(propertyGroup.Id);
                propertiesControl.UpdateToolchainPropertyGroupOutput(propertyGroupOutput);
            }
        }
        #endregion

        #region GUI event handlers

        /// <summary>
        /// Gets the tree header.
        /// </summary>
        /// <param name="propertyGroup">The propert group.</param>
        /// <returns>DockPanel</returns>
        private DockPanel GetTreeHeader(ToolchainConfigurationPropertyGroup propertyGroup)
        {
            // LastChildFill is false, so the name keeps its natural width instead of stretching
            // across the row.
            DockPanel dockPanel = new DockPanel();
            dockPanel.LastChildFill = false;
            
            Image image = new Image();
            // Root groups get the root icon and every nested group gets the child icon.
            image.Source = propertyGroup.Parent == null ? this._imagePropertyGroupRoot : this._imagePropertyGroup;
            image.Width = 16;
            image.Height = 16;
            image.Margin = new Thickness(0, 0, 1, 0);
            image.SetValue(DockPanel.DockProperty, Dock.Left);

            dockPanel.Children.Add(image);

            TextBlock textBlock = new TextBlock();
            textBlock.Text = propertyGroup.Name;
            textBlock.FontSize = 12;
            textBlock.Margin = new Thickness(1, 0, 1, 0);
            textBlock.SetValue(DockPanel.DockProperty, Dock.Left);

            dockPanel.Children.Add(textBlock);

            return dockPanel;
        }

        /// <summary>
        /// Handles the CanExecute event of the help command binding.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="canExecuteRoutedEventArgs">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void onHelpRequest(object sender, System.Windows.Input.CanExecuteRoutedEventArgs canExecuteRoutedEventArgs)
        {
            // Fetches the Visual Studio help service through SVsHelp and opens the topic for the
            // current F1Keyword.
            var help = (Help)Package.GetGlobalService(typeof(SVsHelp));
            help.DisplayTopicFromF1Keyword(this.F1Keyword);
        }
        #endregion

        #region serialization
        /// <summary>
        /// Gets the toolchain settings to save.
        /// </summary>
        /// <returns>string</returns>
        internal string GetToolchainSettingsToSave()
        {
            // Make sure toolchain data is updated with the contents
            this.UpdateToolchainData();
            // UpdateToolchainData runs first so values held only in the controls are written into
            // ToolchainData. Only modified properties are then serialized.
            return this.ToolchainData.GetXmlForModifiedProperties();
        }

        /// <summary>
        /// Help keyword passed to the help service; the constructor initializes it to empty.
        /// </summary>
        internal string F1Keyword { get; set; }
        #endregion
    }
}
