/*
 * Lets the user pick a debug or programming tool, its interface, its clock and JTAG chain, and the
 * erase and boot options for a project's device. Every value is read through the getter delegate
 * and written through the setter delegate passed to the constructor. The constructor reads the
 * device, tool and interface names, builds the working tool settings (editedProperties) from the
 * tool's stored chapter plus the separate project properties in projectProps, and then fills the
 * tool list. Tool, interface and checkbox changes go through debugPropertySetter or SetToolProp,
 * which set _isDirty when a value really changes. SavePropertiesToProject then writes the tool
 * chapter when the dirty flag is set. UpdateVisibility recomputes which controls show and edits
 * the erase-rule list for the current device family, interface and tool.
 */
using ObvaFen.Framework;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Tool;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.UI.Helpers;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{   
    public partial class DebugSettingsControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Lets SetCursor post itself to the dispatcher when it is called from a thread that does
        /// not own the control.
        /// </summary>
        private delegate void CursorDelegate(System.Windows.Input.Cursor cursor);
        /// <summary>
        /// Wraps UpdateToolList so TargetsChanged can queue it on the UI thread.
        /// </summary>
        public delegate void TargetChangedDelegate(); 

        /// <summary>
        /// Maps a "toolType;deviceName" key from GetInterfaceHistoryKey to the interface last saved
        /// for that pair, with case-insensitive keys. It is static and so shared by all instances,
        /// but each constructor replaces it with a new empty dictionary.
        /// </summary>
        static Dictionary<string, string> interfacehistory;

        public static DependencyProperty DevicesBeforeProperty = DependencyProperty.Register("DevicesBefore", typeof(int), typeof(DebugSettingsControl));
        public static DependencyProperty DevicesAfterProperty = DependencyProperty.Register("DevicesAfter", typeof(int), typeof(DebugSettingsControl));
        public static DependencyProperty BitsBeforeProperty = DependencyProperty.Register("BitsBefore", typeof(int), typeof(DebugSettingsControl));
        public static DependencyProperty BitsAfterProperty = DependencyProperty.Register("BitsAfter", typeof(int), typeof(DebugSettingsControl));
        public static DependencyProperty ProgrammingSettingsGroupVisibilityProperty = DependencyProperty.Register("ProgrammingSettingsGroupVisibility", typeof(Visibility), typeof(DebugSettingsControl));
        public static DependencyProperty StimuliVisibilityProperty = DependencyProperty.Register("StimuliVisibility", typeof(Visibility), typeof(DebugSettingsControl));
        /// <summary>
        /// Nullable so it can bind to a three-state checkbox. UserControl_Loaded fills it from
        /// preserveEEPROM, and PreserveEepromCheckBox_SourceUpdated writes it back.
        /// </summary>
        public static DependencyProperty PreserveEepromProperty = DependencyProperty.Register("PreserveEeprom", typeof(bool?), typeof(DebugSettingsControl), new PropertyMetadata(false));
        /// <summary>
        /// Starts as true. UpdateDebugSettingsOnDeviceChange then sets it by looking for an eeprom
        /// memory segment in the device, and UpdateVisibility uses it to show or hide the
        /// preserve-EEPROM checkbox.
        /// </summary>
        public static DependencyProperty DeviceHasEepromProperty = DependencyProperty.Register("DeviceHasEeprom", typeof(bool), typeof(DebugSettingsControl), new PropertyMetadata(true));
        public static DependencyProperty InterfaceNameProperty = DependencyProperty.Register("InterfaceName", typeof(string), typeof(DebugSettingsControl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The selected boot rule code. The OnPropertyChanged override writes each change to the
        /// BootSegment project property.
        /// </summary>
        public static readonly DependencyProperty BootFromRuleProperty = DependencyProperty.Register("BootFromRule", typeof(int), typeof(DebugSettingsControl));
        /// <summary>
        /// Maps boot rule captions to codes. SetupBootSection rebuilds it from the device's fuses.
        /// </summary>
        public static readonly DependencyProperty BootFromRulesProperty = DependencyProperty.Register("BootFromRules", typeof(Dictionary<string, int>), typeof(DebugSettingsControl));
        /// <summary>
        /// The selected reset rule code. The OnPropertyChanged override writes each change to the
        /// ResetRule project property.
        /// </summary>
        public static readonly DependencyProperty ResetRuleProperty = DependencyProperty.Register("ResetRule", typeof(int), typeof(DebugSettingsControl));
        /// <summary>
        /// Maps reset rule captions to codes. SetupResetSection rebuilds it.
        /// </summary>
        public static readonly DependencyProperty ResetRulesProperty = DependencyProperty.Register("ResetRules", typeof(Dictionary<string, int>), typeof(DebugSettingsControl));

        public Dictionary<string, int> BootFromRules
        {
            get { return (Dictionary<string, int>)GetValue(BootFromRulesProperty); }
            set { SetValue(BootFromRulesProperty, value); }
        }
        public int BootFromRule
        {
            get { return (int)GetValue(BootFromRuleProperty); }
            set { SetValue(BootFromRuleProperty, value); }
        }
        public int ResetRule
        {
            get { return (int)GetValue(ResetRuleProperty); }
            set { SetValue(ResetRuleProperty, value); }
        }

        public Dictionary<string, int> ResetRules
        {
            get { return (Dictionary<string, int>)GetValue(ResetRulesProperty); }
            set { SetValue(ResetRulesProperty, value); }
        }

        /// <summary>
        /// Registered under the name "DebugWire", with the debugWIRE interface name as its default
        /// value.
        /// </summary>
        public static DependencyProperty DebugWireInterface = DependencyProperty.Register("DebugWire", typeof(string), typeof(DebugSettingsControl), new PropertyMetadata(ToolDeviceInterfaceName.DebugWire));
        /// <summary>
        /// The selected erase-on-launch code. The OnPropertyChanged override writes each change
        /// both to the project and to editedProperties.
        /// </summary>
        public static DependencyProperty EraseOnLaunchRuleProperty = DependencyProperty.Register("EraseOnLaunchRule", typeof(int), typeof(DebugSettingsControl));
        /// <summary>
        /// Maps erase rule captions to codes. Being a SortedDictionary, it lists entries by caption
        /// in ordinal order rather than by code.
        /// </summary>
        public static DependencyProperty EraseOnLaunchRulesProperty = DependencyProperty.Register("EraseOnLaunchRules", typeof(SortedDictionary<string, int>), typeof(DebugSettingsControl));



        /// <summary>
        /// Supplies the tool list and the targets-changed notifications. The constructor subscribes
        /// only when the service was found.
        /// </summary>
        private readonly ITargetService m_targetService;
        /// <summary>
        /// Chains to the main constructor with all three property delegates null.
        /// </summary>
        public DebugSettingsControl() : this(null, null, null) { }
        private ObservableCollection<JtagDaisyChainHelper.JtagChainedDevice> _chainedDevices = new ObservableCollection<JtagDaisyChainHelper.JtagChainedDevice>();
        /// <summary>
        /// Reads a project property by name and returns null when the property is not set.
        /// ReadToolSettingsFromProjectFile relies on that null to skip unset values.
        /// </summary>
        private readonly Func<string, string> projectPropertyGetter;
        /// <summary>
        /// Writes a project property. SavePropertiesToProject also passes the whole tool chapter
        /// dictionary through it, keyed by the tool type.
        /// </summary>
        private readonly Action<string, object> projectPropertySetter;

        /// <summary>
        /// Settings that are stored as separate project properties instead of inside the tool
        /// chapter. ReadToolSettingsFromProjectFile overlays them onto the chapter values, and
        /// SavePropertiesToProject removes them from the chapter copy before writing it.
        /// </summary>
        public string[] projectProps = { "KeepTimersRunning", "OverrideVtor", "CacheFlash", "ProgFlashFromRam", "RamSnippetAddress", "preserveEEPROM", "UncachedRange", "OverrideVtorValue", "BootSegment", "ResetRule", "eraseonlaunchrule", "EraseKey" };

        /// <summary>
        /// Becomes true at the end of UserControl_Loaded. Until then, SavePropertiesToProject only
        /// updates the warning labels and persists nothing.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Set when a write actually changes something: by debugPropertySetter, by UpdateJtagChain
        /// through SetJtagChain, or by a clock change. SavePropertiesToProject writes the chapter
        /// only while it is true and then clears it.
        /// </summary>
        private bool _isDirty;
        private string currentInterfaceName;
        private string currentdeviceName;
        private string currentToolType;
        /// <summary>
        /// A single instance of this tool is kept for the control's lifetime, and UpdateToolList
        /// offers it whenever the tool combo does not already contain it.
        /// </summary>
        private IKnownTool customProgrammingTool;
        /// <summary>
        /// Index of the target within the JTAG chain, or null. It only changes while
        /// daisyChainAutoGrid is enabled.
        /// </summary>
        private int? _selectedDeviceIndex;
        /// <summary>
        /// Working copy of the current tool's settings. Nearly every handler reads or writes it, so
        /// it must exist before any of them run, which ReadSettingsFromProjectFile in the
        /// constructor ensures.
        /// </summary>
        private ToolInstanceInfo editedProperties;

        /// <summary>
        /// The order matters here. The delegates are stored first because debugPropertyGetter needs
        /// them. The device name is read before the tool settings because the settings load ends by
        /// refreshing for that device. ReadSettingsFromProjectFile comes last because it uses
        /// controls such as comboTools and clockSettings that only exist after InitializeComponent.
        /// </summary>
        public DebugSettingsControl(Func<string, string> getProjectProperty,Action<string, object> setProjectProperty, Func<string, string> getUnevaluatedProjectProperty)
        {
            projectPropertyGetter = getProjectProperty;
            projectPropertySetter = setProjectProperty;
            interfacehistory = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            customProgrammingTool = new CustomProgrammingTool();

            // Starting set of caption-to-code pairs. UpdateVisibility,
            // comboInterface_SelectionChanged and UpdateDebugSettingsOnDeviceChange later add or
            // remove entries depending on the interface and device.
            EraseOnLaunchRules = new SortedDictionary<string, int>();
            EraseOnLaunchRules.Add("Skip programming", 2);
            EraseOnLaunchRules.Add("Erase entire chip", 0);
            EraseOnLaunchRules.Add("Erase only program area", 1);
            EraseOnLaunchRules.Add("Program with custom tool", 6);
            EraseOnLaunchRules.Add("Managed by script", 7);

            // An unset or empty avrdevice property yields "".
            currentdeviceName = debugPropertyGetter("avrdevice", "");
            InitializeComponent();

            // Each frequency change is persisted straight away through SavePropertiesToProject.
            clockSettings.FrequencyChanged += mClockSettings_FrequencyChanged;
            customProgrammingToolProperties.Init(getUnevaluatedProjectProperty, setProjectProperty);
            // These groups start hidden. UpdateToolInterfaceUI shows them when the selected
            // interface has a clock, a daisy chain or a configurable external reset.
            clockSettings.Visibility = Visibility.Collapsed;
            groupDaisyChain.Visibility = Visibility.Collapsed;
            groupExtReset.Visibility = Visibility.Collapsed;
            // The handler is only attached when the target service is available.
            m_targetService = ATServiceProvider.GetService<STargetService, ITargetService>();
            if (m_targetService != null)
            {
                m_targetService.AddTargetsChangedEventHandler(TargetsChanged);
            }
            ReadSettingsFromProjectFile();
        }

        /// <summary>
        /// Replacing the collection keeps the selected chain index. Assigning SelectedDeviceIndex
        /// again raises the change and, if the auto grid is enabled, rewrites the stored JTAG chain
        /// for the new list.
        /// </summary>
        public ObservableCollection<JtagDaisyChainHelper.JtagChainedDevice> ChainedDevices
        {
            get
            {
            
                return _chainedDevices;
            }
            set
            {
                var old_idx = SelectedDeviceIndex;
                _chainedDevices = value;
                OnPropertyChanged("ChainedDevices");
                SelectedDeviceIndex = old_idx;
                OnPropertyChanged("SelectedDeviceIndex");
            }
        }

        /// <summary>
        /// The setter does nothing while daisyChainAutoGrid is disabled, so the old index stays.
        /// Otherwise it notifies bindings and persists the chain through UpdateJtagChain, using the
        /// daisy-chain checkbox state.
        /// </summary>
        public int? SelectedDeviceIndex
        {
            get { return _selectedDeviceIndex; } 
            set
            {
                if (daisyChainAutoGrid.IsEnabled)
                {
                    _selectedDeviceIndex = value;
                    OnPropertyChanged("SelectedDeviceIndex");
                    UpdateJtagChain(isDaisyChain.IsChecked == true);
                }
                
            }
        }

        /// <summary>
        /// Hides the base property so every assignment, including those in DaisyChainDetect_Click,
        /// goes through SetCursor's thread check.
        /// </summary>
        public new Cursor Cursor
        {
            get { return base.Cursor; }
            set { SetCursor(value); }
        }

        /// <summary>
        /// On the owning thread the cursor is set at once. From any other thread the call is posted
        /// with BeginInvoke and runs later, so the cursor changes asynchronously.
        /// </summary>
        public void SetCursor(System.Windows.Input.Cursor cursor)
        {
            if (Dispatcher.CheckAccess()) base.Cursor = cursor;
            else Dispatcher.BeginInvoke(new CursorDelegate(SetCursor), cursor);
        }

        /// <summary>
        /// Set to Visible at the start of UpdateVisibility and collapsed again there when the
        /// custom tool is selected.
        /// </summary>
        public Visibility ProgrammingSettingsGroupVisibility
        {
            get { return (Visibility)GetValue(ProgrammingSettingsGroupVisibilityProperty); }
            set { SetValue(ProgrammingSettingsGroupVisibilityProperty, value); }
        }

        /// <summary>
        /// Visible only when the tool type contains "simulator", so only a simulator session shows
        /// the stimuli-file controls.
        /// </summary>
        public Visibility StimuliVisibility
        {
            get { return (Visibility)GetValue(StimuliVisibilityProperty); }
            set { SetValue(StimuliVisibilityProperty, value); }
        }

        public bool? PreserveEeprom
        {
            get { return (bool?)GetValue(PreserveEepromProperty); }
            set { SetValue(PreserveEepromProperty, value); }
        }

        public bool DeviceHasEeprom
        {
            get { return (bool)GetValue(DeviceHasEepromProperty); }
            set { SetValue(DeviceHasEepromProperty, value); }
        }

        public string InterfaceName
        {
            get { return (string)GetValue(InterfaceNameProperty); }
            set { SetValue(InterfaceNameProperty, value); }
        }

        public int EraseOnLaunchRule
        {
            get { return (int)GetValue(EraseOnLaunchRuleProperty); }
            set { SetValue(EraseOnLaunchRuleProperty, value); }
        }

        public SortedDictionary<string, int> EraseOnLaunchRules
        {
            get { return (SortedDictionary<string, int>)GetValue(EraseOnLaunchRulesProperty); }
            set { SetValue(EraseOnLaunchRulesProperty, value); }
        }

        /// <summary>
        /// Reacts to dependency property changes after the base handling has run. It only fires
        /// when a value actually changes, so assigning the same rule again writes nothing.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // The rule goes to the project property and to editedProperties so both copies agree.
            // This relies on editedProperties already having been built.
            if (e.Property == EraseOnLaunchRuleProperty)
            {
                debugPropertySetter("eraseonlaunchrule", EraseOnLaunchRule.ToString());
                editedProperties.SetPropertyAsString("eraseonlaunchrule", EraseOnLaunchRule.ToString());
                // Code 6 is the "Program with custom tool" entry added in the constructor, so the
                // custom tool settings panel only shows for that rule.
                customProgrammingToolProperties.Visibility = (int)e.NewValue == 6 ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (e.Property == BootFromRuleProperty)
            {
                debugPropertySetter("BootSegment", BootFromRule.ToString());
            }
            else if (e.Property == ResetRuleProperty)
            {
                debugPropertySetter("ResetRule", ResetRule.ToString());
            }
        }

        /// <summary>
        /// Rebuilds editedProperties for currentToolType. The stored chapter is parsed when there
        /// is one, otherwise defaults are used, and then the project-level properties are applied
        /// on top.
        /// </summary>
        private void ReadToolSettingsFromProjectFile()
        {
            Dictionary<string, object> oldProperties = null;
            XmlNode configuration = null;
            if (currentToolType != null)
            {
                // The chapter property name is the tool type with dots turned into underscores,
                // for example "a.b.c" becomes "a_b_c".
                var chapterName = currentToolType.Replace(@".", @"_");
                string shadowConfiguration = projectPropertyGetter(chapterName);
                if (shadowConfiguration != null)
                {
                    // The stored chapter can hold several sibling elements, so it is wrapped in
                    // one root, and its "<#" and "</#" tag prefixes are turned into plain tags
                    // before parsing. For example "<#x>1</#x><#y>2</#y>" becomes
                    // "<top><x>1</x><y>2</y></top>".
                    shadowConfiguration = "<top>" + shadowConfiguration + "</top>";
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, external entities and DTDs referenced by the stored text
                    // are not fetched.
                    doc.XmlResolver = null;
                    shadowConfiguration = shadowConfiguration.Replace("<#", "<");
                    shadowConfiguration = shadowConfiguration.Replace("</#", "</");
                    doc.LoadXml(shadowConfiguration);
                    // Selecting "top" from the document node yields the wrapper element, whose
                    // children become the property dictionary.
                    XmlNodeList shadowConfigurationList = doc.SelectNodes("top");
                    if (shadowConfigurationList != null)  
                        configuration = shadowConfigurationList.Item(0);
                }
                if (configuration != null)
                    oldProperties = XmlStringManipulation.DocToObjectDictionary(configuration);
            }
            // With no tool type or no stored chapter, the tool starts from the default property
            // set.
            if (oldProperties == null) oldProperties = ToolInstanceInfo.CreateDefaultProperties();
            var native = new ToolInstanceInfo(oldProperties);
            // Project-level values win over chapter values. A null result means the property is
            // unset, so the chapter value is kept.
            foreach (string prop in projectProps)
            {
                string val = projectPropertyGetter(prop);
                if(val != null) native.SetPropertyAsString(prop, val);
            }
            // Keeps the selected tool's type, serial number and name across the reload.
            // comboTargets_SelectionChanged sets these just before calling this method, and they
            // would otherwise be lost.
            if (editedProperties != null)
            {
                native.setToolType(editedProperties.getToolType());
                native.setToolSerial(editedProperties.getToolSerial());
                native.setToolName(editedProperties.getToolName());
            }
            editedProperties = native;
            // Re-runs the device-dependent refresh with the new settings, which also repopulates
            // tools and interfaces and saves.
            UpdateDebugSettingsOnDeviceChange(currentdeviceName);
        }

        /// <summary>
        /// Reads the saved tool and interface names before the tool settings are loaded, because
        /// the settings load keys its chapter on currentToolType.
        /// </summary>
        private void ReadSettingsFromProjectFile()
        {
            currentToolType = projectPropertyGetter("avrtool");
            currentInterfaceName = projectPropertyGetter("avrtoolinterface");
            ReadToolSettingsFromProjectFile();
            UpdateToolList();
        }

        /// <summary>
        /// Pushes the stored clock, external reset and daisy-chain values for the selected
        /// interface into the controls. It does nothing when no interface is selected.
        /// </summary>
        private void ReadInterfaceParametersFromProject()
        {
            if (comboInterface == null) return;
            if (comboInterface.SelectedItem == null) return;
            IProgDbgInterface debugInterface = comboInterface.SelectedItem as IProgDbgInterface;
            var jtagIface = debugInterface as IJtagInterface;
            // The pattern test is also false when the interface is null, so both non-JTAG and
            // missing interfaces take this early path.
            if (!(jtagIface is IJtagInterface))
            {
                // The clock property name is asked of TargetTracker, and SetFrequency falls back
                // to the interface's default clock when that property is absent.
                string freqProp = Services.TargetService.TargetTracker.GetIfaceClockParamName(debugInterface, false);
                SetFrequency(freqProp, debugInterface);
                return;
            }

            // JTAG values are only applied when the remembered interface name is the JTAG one.
            if (currentInterfaceName != ToolDeviceInterfaceName.Jtag) return;
            IClock clock = jtagIface.InterfaceClock;
            ulong freq;
            if (clock == null)
                freq = 0;
            else
            {
                // A stored JtagDbgClock that does not parse, or that falls outside the clock's
                // range, is replaced. For example, with a range of 32000 to 10000000, a stored
                // "50000000" is rejected.
                if (!ulong.TryParse(editedProperties.GetInterfacePropertyString("JtagDbgClock"), out freq)
                    || freq < (ulong)clock.MinFrequency || freq > (ulong)clock.MaxFrequency)
                {
                    // Tool types that contain the SamIce name (compared case-insensitively) get
                    // frequency 0 and Guard clock mode. All other tools get the clock's default
                    // frequency.
                    if (currentToolType.ToLower().Contains(ToolName.SamIce.ToLower()))
                    {
                        clockSettings.Frequency = 0;
                        freq = 0;
                        clockSettings.CurrentClockModeIndex = ClockSettings.ClockMode.Guard;
                    }
                    else
                    {
                        freq = (ulong)clock.DefaultFrequency;
                    }
                }
            }
            clockSettings.Frequency = freq;


            // These flags are stored as strings, and only the exact value "true" counts as set.
            var externalReset = editedProperties.GetInterfacePropertyString("JtagEnableExtResetOnStartSession") == "true";
            var jtagInChain = editedProperties.GetInterfacePropertyString("JtagInChain") == "true";
            var jtagSelectedIdx = 0;
            // When parsing fails, the index is left at 0.
            Int32.TryParse(editedProperties.GetInterfacePropertyString("JtagSelectedDeviceIndexInChain"), out jtagSelectedIdx);
            string jtagdaisychaindevices = "";
            // A missing JtagDaisyChainDevices entry leaves the string empty, which is then passed
            // to the chain parser.
            if (editedProperties.GetInterfaceProperties().ContainsKey("JtagDaisyChainDevices"))
            {
                jtagdaisychaindevices = editedProperties.GetInterfacePropertyString("JtagDaisyChainDevices");
            }
            // Changing IsChecked raises the Checked or Unchecked handlers, which can rewrite the
            // chain and save while the values are still being loaded.
            checkboxExtReset.IsChecked = externalReset;
            isDaisyChain.IsChecked = jtagInChain;
            // The chain list is assigned before the index so that the index set on the next line
            // refers to the new list.
            ChainedDevices = JtagDaisyChainHelper.GetChainedDevicesFromString(jtagdaisychaindevices);
            SelectedDeviceIndex = jtagSelectedIdx;
        }

        /// <summary>
        /// Starts from the interface clock's default frequency and uses the stored option instead
        /// when it exists. It does nothing when no tool type is set.
        /// </summary>
        private void SetFrequency(string freqProp, IProgDbgInterface iface)
        {
            if (currentToolType == null) return;
            ulong freq = 0;
            var clockedIface = iface as IClockedInterface;
            if (clockedIface != null)
            {
                var clock = clockedIface.InterfaceClock;
                if (clock != null)
                    freq = (ulong)clock.DefaultFrequency;
            }
            var options = editedProperties.GetInterfaceProperties();
            if (options != null && options.ContainsKey(freqProp))
                ulong.TryParse(options[freqProp].ToString(), out freq);
            clockSettings.Frequency = freq;
        }

        /// <summary>
        /// Target changes can arrive off the UI thread. BeginInvoke queues UpdateToolList on the
        /// dispatcher, so the list is refreshed asynchronously.
        /// </summary>
        public void TargetsChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new TargetChangedDelegate(UpdateToolList));
        }

        /// <summary>
        /// Adds tools reported by the target service that the combo does not list yet, plus the
        /// custom programming tool if it is missing. Each goes through the compatibility filter in
        /// AddTargetsCompatibleWithTool.
        /// </summary>
        private void UpdateToolList()
        {
            // Takes a snapshot of the tools the service knows right now.
            List<IKnownTool> targets = m_targetService.GetTools().ToList<IKnownTool>();

            //Get new targets
            List<IKnownTool> newTargets = targets.FindAll(delegate (IKnownTool x) { return comboTools.Items.IndexOf(x) == -1; });

            //Get removed targets
            List<IKnownTool> removedTargets = new List<IKnownTool>();
            foreach (var obj in comboTools.Items)
            {
                var target = obj as IKnownTool;
                if (target == null) continue;
                if (target is CustomProgrammingTool) continue;
                if (targets.IndexOf(target) == -1 ||
                   !target.IsOnUsbList || target.IsConnected)
                {
                    removedTargets.Add(target);
                }
            }
            removedTargets.Clear();

            // Reference check, so the single customProgrammingTool instance is only offered while
            // it is absent from the combo.
            if (!comboTools.Items.Contains(customProgrammingTool))
            {
                newTargets.Add(customProgrammingTool);
            }

            //Add new targets
            foreach (IKnownTool newTarget in newTargets)
            {
                AddTargetsCompatibleWithTool(newTarget);
            }

            //remove missing targets
            foreach (IKnownTool target in removedTargets)
            {
                if (target == comboTools.SelectedItem)
                {
                    comboTools.SelectedItem = null;
                }
                comboTools.Items.Remove(target);
            }

            // The unsupported warning shows when no tool passed the filter at all.
            UnsupportedWarning.Visibility = comboTools.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

            var tool = comboTools.SelectedItem as IKnownTool;
            // The disconnected warning shows for a selected tool that is neither a simulator, nor
            // on the USB list, nor connected.
            DisconnectedWarning.Visibility = tool != null && !(tool.IsSimulator() || tool.IsOnUsbList || tool.IsConnected) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Adds a tool to the combo only if it suits the current device, and reselects it when it
        /// matches the saved tool type and serial number. The lock on comboTools serialises calls
        /// that lock on the same object.
        /// </summary>
        private void AddTargetsCompatibleWithTool(IKnownTool tool)
        {
            lock (comboTools)
            {
                // Devices compatibility check here..
                bool allowUnsupported = Services.TargetService.TargetService.GetTargetManagerOptions() != null
                    && !Services.TargetService.TargetService.GetTargetManagerOptions().HideUnsupportedCombos;

                // Prepare item to compare
                bool compatible = allowUnsupported || ATServiceProvider.ToolService.IsDeviceCompatibleWithTool(tool.ToolInfo.Type, currentdeviceName);

                // Tools already listed return here, so the reselection at the end only runs for
                // tools seen for the first time.
                if (comboTools.Items.Contains(tool)) return;
                if (compatible)
                {
                    // An EDBG or PKoB tool with an external target attached is filtered by device
                    // family instead of by its single-device lock.
                    bool edbg = tool.ToolSdk != null && tool.ToolSdk.IsEdbgOrPKoB() && tool.ToolSdk.IsExternalTargetConnectedToEdbg;
                    if (allowUnsupported)
                    {
                        comboTools.Items.Add(tool);
                    }
                    else if (edbg && tool.ToolSdk != null)
                    {
                        // The device name is upper-cased before an exact lookup in the list of
                        // matching device names.
                        if ( GetDevicesStartingWith(tool.ToolSdk.ExternalTargetFamilyNameEDBG).Contains(currentdeviceName.ToUpper()))
                        {
                            comboTools.Items.Add(tool);
                        }
                    }
                    else
                    {
                        string singleDevice = "";
                        // A tool is added when its SDK reports no single device, or when that
                        // device equals the current one, ignoring case. With no ToolSdk,
                        // singleDevice stays "", so the tool is added only when currentdeviceName
                        // is also empty.
                        if ( (tool.ToolSdk != null && !tool.ToolSdk.GetSingleDevice(out singleDevice)) || singleDevice.ToLowerInvariant() == currentdeviceName.ToLowerInvariant())
                        {
                            comboTools.Items.Add(tool);
                        }
                    }
                }
                else if (tool.ToolInfo.Type == "custom")
                {
                    // Incompatible tools are still listed when their type is "custom".
                    comboTools.Items.Add(tool);
                }


                // Restores the project's saved tool when both type and serial number match.
                // Setting SelectedItem raises comboTargets_SelectionChanged.
                if (comboTools.SelectedItem != tool && editedProperties.getToolType().Equals(tool.ToolInfo.Type))
                {
                    if (editedProperties.SerialNumber == tool.ToolSerialNumber) comboTools.SelectedItem = tool;
                }
            }
        }

        /// <summary>
        /// Despite its name, the method uses a case-sensitive substring match anywhere in the
        /// device name. A family "SAMD2" would match "ATSAMD21". It returns an empty list when the
        /// device service is absent.
        /// </summary>
        private List<string> GetDevicesStartingWith(string externalToolFamilyNameEdbg)
        {
            var l = new List<string>();
            if (ATServiceProvider.DeviceService != null)
            {
                var d = ATServiceProvider.DeviceService.GetDevicesAsString();
                l.AddRange(from device in d where device.Contains(externalToolFamilyNameEdbg) select device);
            }
            return l;
        }

        /// <summary>
        /// Loads the checkbox and text values from the project, using the literal defaults when a
        /// property is unset or empty. Setting these controls fires their change handlers, and
        /// SetToolProp then writes any value that differs, so a missing property can be stored as
        /// its default.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            labelStimuliFilename.Content = debugPropertyGetter("StimuliFile", "");
            // Use any toggles that have non-falsey API defaults
            checkBoxKeepTimersRunning.IsChecked = debugPropertyGetter("KeepTimersRunning", "true") != "false";
            // OverrideVtor, by contrast, is checked only for the exact value "true".
            checkBoxOverrideVtor.IsChecked = debugPropertyGetter("OverrideVtor", "false") ==  "true";
            checkBoxCacheFlash.IsChecked = debugPropertyGetter("CacheFlash", "true") != "false";
            checkBoxUseRamProgging.IsChecked = debugPropertyGetter("ProgFlashFromRam", "true") != "false";
            ramSnippetAddress.Text = debugPropertyGetter("RamSnippetAddress", "0x20000000");
            eraseKey.Text = debugPropertyGetter("EraseKey", "0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF");
            textBoxUncachedRange.Text = debugPropertyGetter("UncachedRange", "");
            textBoxOverridevtor.Text = debugPropertyGetter("OverrideVtorValue", "exception_table");
            // Anything but "false", including an unset value that becomes "", turns PreserveEeprom
            // on.
            PreserveEeprom = debugPropertyGetter("preserveEEPROM", "").ToLower() != "false";

            // Boot defaults to "2" and reset to "0". A value that does not parse as an integer
            // becomes 0.
            var temp = debugPropertyGetter("BootSegment", "2");
            var temp2 = debugPropertyGetter("ResetRule", "0");

            int fuseRule;
            if (!int.TryParse(temp, out fuseRule)) fuseRule = 0;
            BootFromRule = fuseRule;
            int resetRule;
            if (!int.TryParse(temp2, out resetRule)) resetRule = 0;
            BootFromRule = fuseRule;
            ResetRule = resetRule;

            // Only from this point does SavePropertiesToProject persist changes. UpdateVisibility
            // then lays the page out for the loaded values.
            _isInitialized = true;
            UpdateVisibility();
        }

        /// <summary>
        /// Recomputes control visibility and the erase-rule list from the device, the selected tool
        /// and the interface, then re-selects the stored erase rule. The device must resolve from
        /// currentdeviceName, because its Family, Series and Architecture are used without checks.
        /// </summary>
        private void UpdateVisibility()
        {
            IDevice device = ATServiceProvider.DeviceService.GetDeviceFromName(currentdeviceName);
            
            IKnownTool tool = comboTools.SelectedItem as IKnownTool;

            // A tool type containing "simulator" hides the interface choice and shows the stimuli
            // controls.
            bool isSimulator = currentToolType == null ? false : currentToolType.Contains("simulator");
            bool isCustomTool = (tool != null && tool.ToolInfo.Type == "custom");

            // The interface combo and its label are also hidden while no tool type is known.
            interfaceLabel.Visibility = comboInterface.Visibility = isSimulator || currentToolType == null ?  Visibility.Collapsed : Visibility.Visible;
            
            ProgrammingSettingsGroupVisibility = Visibility.Visible;

            if (isSimulator)
            {
                comboBoxChipErase.Visibility = Visibility.Collapsed;
            }

            StimuliVisibility = isSimulator ? Visibility.Visible : Visibility.Collapsed;
                        
            // 32-bit ARM devices get the VTOR override, boot selection and reset selection, plus a
            // selectable clock mode on JTAG. All other devices hide these.
            if (DeviceFamily.Is32BitARMDeviceFamily(device.Family))
            {
                checkBoxOverrideVtor.Visibility = Visibility.Visible;
                textBoxOverridevtor.Visibility = Visibility.Visible;
                if (tool != null)
                    ramSnippetAddress.Visibility = checkBoxUseRamProgging.Visibility = tool.ToolSdk != null && tool.ToolSdk.IsEdbgOrPKoB() ? Visibility.Visible : Visibility.Collapsed;
                // The RAM programming controls are hidden for series starting with SAML, for names
                // containing SAMD, and for the CORTEX-M7 architecture (compared
                // case-insensitively). They are shown for all other ARM devices.
                ramSnippetAddress.Visibility = checkBoxUseRamProgging.Visibility = device.Series.StartsWith("SAML") || device.Name.Contains("SAMD") || device.Architecture.Equals("CORTEX-M7", StringComparison.InvariantCultureIgnoreCase) ? Visibility.Collapsed : Visibility.Visible;
                // Boot selection starts out shown only for EDBG or PKoB tools. SetupBootSection
                // then sets the panel again from the device's fuses.
                BootSelectionPanel.Visibility = tool != null && tool.ToolSdk != null && tool.ToolSdk.IsEdbgOrPKoB() ? Visibility.Visible : Visibility.Collapsed;
                clockSettings.ClockModeSelectable = currentInterfaceName == ToolDeviceInterfaceName.Jtag;
                SetupBootSection(device);
                SetupResetSection(device);
            }
            else
            {
                BootSelectionPanel.Visibility = Visibility.Collapsed;
                ResetSelectionPanel.Visibility = Visibility.Collapsed;
                checkBoxOverrideVtor.Visibility = Visibility.Collapsed;
                textBoxOverridevtor.Visibility = Visibility.Collapsed;
                ramSnippetAddress.Visibility = Visibility.Collapsed;
                checkBoxUseRamProgging.Visibility = Visibility.Collapsed;
                // Off simulators these controls follow ProgrammingSettingsGroupVisibility, which
                // was just set to Visible.
                debugSettingsBox.Visibility = checkBoxCacheFlash.Visibility = textBoxUncachedRange.Visibility = isSimulator ? Visibility.Collapsed : ProgrammingSettingsGroupVisibility;                
                clockSettings.ClockModeSelectable = false;
            }

            // Timer, EEPROM and erase key controls are reset on every call. The family and rule
            // checks further down turn them back on where they apply.
            checkBoxKeepTimersRunning.IsEnabled = false;
            checkBoxKeepTimersRunning.Visibility = Visibility.Collapsed;
            checkBoxPreserveEeprom.Visibility = DeviceHasEeprom ? Visibility.Visible : Visibility.Collapsed;
            comboBoxChipErase.Visibility = Visibility.Visible;
            comboBoxChipErase.IsEnabled = true;
            eraseKey.Visibility = Visibility.Collapsed;

            // Various adjustments to the menu according to various if
            // defines in terms of interface and device/architecture type
            int mval = device.Architecture.ToLower().StartsWith("cortex") ? 1 : 0;
            // mval is the fallback erase rule used when the stored rule is no longer in the list:
            // 1 for cortex architectures and 0 otherwise. debugWIRE drops full chip erase and
            // falls back to 1.
            if (currentInterfaceName == "debugWIRE")
            {
                EraseOnLaunchRules.Remove("Erase entire chip");
                mval = 1;
            }
            else if (device.Family.Contains("SAMB"))
            {
                // SAMB devices hide the RAM snippet and debug settings, drop full chip erase and
                // fall back to 6, the custom tool rule.
                ramSnippetAddress.Visibility = Visibility.Collapsed;
                debugSettingsBox.Visibility = Visibility.Collapsed;
                EraseOnLaunchRules.Remove("Erase entire chip");
                mval = 6;
            }
            else if (device.Series.StartsWith("SAML11"))
            {
                // SAML11 devices swap full chip erase for three CE rules, coded 30, 31 and 32. The
                // key check stops a second call from adding them twice.
                EraseOnLaunchRules.Remove("Erase entire chip");
                if (!EraseOnLaunchRules.ContainsKey("Chip erase Nonsecure (CE0)"))
                {
                    EraseOnLaunchRules.Add("Chip erase Nonsecure (CE0)", 30);
                    EraseOnLaunchRules.Add("Chip erase Secure (CE1)", 31);
                    EraseOnLaunchRules.Add("Chip erase All (CE2)", 32);
                }
                eraseKey.Visibility = Visibility.Visible;
            }
            else if (tool != null && tool.ToolName.ToLower().Contains(ToolName.MegaDfu.ToLower()) || tool != null && tool.ToolName.ToLower().Contains(ToolName.Flip.ToLower()))
            {
                // DFU and FLIP tools hide the interface and EEPROM choices, force PreserveEeprom
                // on, and drop the skip and script rules.
                comboInterface.Visibility = checkBoxPreserveEeprom.Visibility = debugSettingsBox.Visibility = interfaceLabel.Visibility = Visibility.Collapsed;
                PreserveEeprom = true;
                EraseOnLaunchRules.Remove("Skip programming");
                EraseOnLaunchRules.Remove("Managed by script");
            }
            else
            {
                // Every other case puts full chip erase back, since an earlier call or interface
                // change may have removed it.
                EraseOnLaunchRules["Erase entire chip"] = 0;
            }

            if (isCustomTool)
            {
                // The custom tool also hides the interface and the whole programming group.
                comboInterface.Visibility = checkBoxPreserveEeprom.Visibility = debugSettingsBox.Visibility = interfaceLabel.Visibility = ProgrammingSettingsGroupVisibility = Visibility.Collapsed;
            }

            // The stored code is looked up among the current entries. When nothing matches,
            // FirstOrDefault returns a pair with a null Key and mval is used. For example, a
            // stored 0 under debugWIRE has no entry left, so the rule becomes 1.
            var eraseRule = editedProperties.GetPropertyString("eraseonlaunchrule");
            var kvpairs = EraseOnLaunchRules.FirstOrDefault(p => p.Value.ToString() == eraseRule);
            var modethreshold = string.IsNullOrEmpty(kvpairs.Key) ? mval : EraseOnLaunchRules[kvpairs.Key];
            debugPropertySetter("eraseonlaunchrule", modethreshold.ToString());
            // workaround forcing UI update
            this.SetValue(EraseOnLaunchRulesProperty, new SortedDictionary<string,int>(EraseOnLaunchRules));
            // Raises the property change only when the code differs, and that change writes the
            // rule into editedProperties.
            EraseOnLaunchRule = modethreshold;
            // The erase key box is only for the SAML11 CE rules, codes 30 to 32.
            eraseKey.Visibility = modethreshold == 30 || modethreshold == 31 || modethreshold == 32 ? Visibility.Visible : Visibility.Collapsed;
            // The custom tool panel shows for the custom tool, or for rule 6 on a non-simulator.
            customProgrammingToolProperties.Visibility = (isSimulator || EraseOnLaunchRule != 6) && !isCustomTool ?  Visibility.Collapsed : Visibility.Visible;

            // The keep-timers option applies only when the family is exactly ATmega or ATtiny.
            if (device.Family.Equals("ATmega") || device.Family.Equals("ATtiny"))
            {
                checkBoxKeepTimersRunning.IsEnabled = true;
                checkBoxKeepTimersRunning.Visibility = Visibility.Visible;
            }

            // The J-Link panel needs a Segger tool with an interface chosen. Hidden keeps its
            // layout space, unlike Collapsed.
            if (tool != null && tool.IsSegger() && !string.IsNullOrEmpty(currentInterfaceName))
            {
                JlinkControlPanel.Visibility = Visibility.Visible;
            }
            else JlinkControlPanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Builds the boot rule list from three fixed entries and the device's fuse bitfields. A
        /// BOOT_MODE bitfield makes the panel visible. A FLASH_SEL bitfield replaces "Boot from
        /// Flash" with one entry per value caption, numbered upward from 2, so captions A and B
        /// become A=2 and B=3.
        /// </summary>
        private void SetupBootSection(IDevice device)
        {
            Visibility bootVisibility = Visibility.Collapsed;
            var bootRules = new Dictionary<string, int>
            {
                {"Unchanged", (int)BootProtection.Unchanged},
                {"Boot from ROM", (int)BootProtection.BootFromRom},
                {"Boot from Flash", (int)BootProtection.BootFromFlash}
            };
            foreach (var bootbit in from fuse in device.GetFuses() from register in fuse.Registers from bitfield in register.Bitfields where bitfield.Name == "BOOT_MODE" || bitfield.Name == "FLASH_SEL" select bitfield)
            {
                if (bootbit.Name == "BOOT_MODE") bootVisibility = Visibility.Visible;
                if (bootbit.Name == "FLASH_SEL")
                {
                    bootRules.Remove("Boot from Flash");
                    var val = 2;
                    foreach (var value in bootbit.Values.Value.Select(value => value))
                    {
                        // Dictionary.Add throws if a caption repeats an existing key, such as
                        // "Unchanged".
                        bootRules.Add(value.Caption, val++);
                    }
                }
            }
            // The current rule is kept across the list swap and assigned back afterwards, so that
            // a binding reset caused by the new list does not lose the selection.
            var temp = BootFromRule;
            BootFromRules = bootRules;
            BootFromRule = temp;
            BootSelectionPanel.Visibility = bootVisibility;
        }

        /// <summary>
        /// Always shows the reset panel on the ARM path, with five fixed rules. The current
        /// ResetRule is kept across the list swap in the same way as the boot rule.
        /// </summary>
        private void SetupResetSection(IDevice device)
        {
            ResetSelectionPanel.Visibility = Visibility.Visible;
            var resetRules = new Dictionary<string, int>
            {
                {"Normal", (int)ResetRuleImpl.Normal},
                {"Core only", (int)ResetRuleImpl.CoreOnly},
                {"HW reset and halt", (int)ResetRuleImpl.HwHalt},
                {"Breakpoint at VTOR[1]", (int)ResetRuleImpl.VtorBreakpoint},
                {"DWT breakpoint on flash", (int)ResetRuleImpl.CheckBreakpoint}
            };
            var temp = ResetRule;
            ResetRules = resetRules;
            ResetRule = temp;
        }

        /// <summary>
        /// Shows the external reset, daisy-chain and clock groups that the selected interface
        /// supports, then loads that interface's stored values. CoreException failures are reported
        /// through the status service instead of being rethrown.
        /// </summary>
        private void UpdateToolInterfaceUI()
        {
            try
            {
                Visibility jtagVisibility = Visibility.Collapsed;
                Visibility clockVisibility = Visibility.Collapsed;
                var iface = comboInterface.SelectedItem;
                bool extReset = false;
                groupExtReset.Visibility = Visibility.Collapsed;

                if (iface is IJtagInterface)
                {
                    var jtagIface = iface as IJtagInterface;
                    IDevice device = ATServiceProvider.DeviceService.GetDeviceFromName(currentdeviceName);
                    // The external reset group is offered when reset is user-configurable or
                    // USB-controlled. For the user-configurable case, the box is later forced on
                    // and locked.
                    if (jtagIface.ExternalReset == JtagUseExternalReset.UserConfigurable || jtagIface.ExternalReset == JtagUseExternalReset.USBcontrolled)
                    {
                        groupExtReset.Visibility = Visibility.Visible;
                    }
                    extReset = jtagIface.ExternalReset == JtagUseExternalReset.UserConfigurable;
                    // SAM family devices hide the group and set the interface object's
                    // ExternalReset to NotUsed.
                    if (device.Family.Contains("SAM"))
                    {
                        groupExtReset.Visibility = Visibility.Collapsed;
                        jtagIface.ExternalReset = JtagUseExternalReset.NotUsed;
                    }
                    // The daisy-chain group only shows for JTAG interfaces that describe a chain.
                    if (jtagIface.DaisyChain != null)
                        jtagVisibility = Visibility.Visible;
                }

                if (iface is IClockedInterface)
                {
                    var clockedIface = iface as IClockedInterface;
                    if (clockedIface.InterfaceClock != null)
                    {
                        IClock clock = clockedIface.InterfaceClock;
                        clockVisibility = Visibility.Visible;
                        // The clock controls are configured for this interface before its stored
                        // frequency is read, so the value lands on the right ranges.
                        clockSettings.SetupClockControls(clock, false);
                    }
                }
                else
                {
                    clockVisibility = Visibility.Collapsed;
                }
                // Runs after the clock setup and before the forced reset check below, so that the
                // stored checkbox value can be overridden.
                ReadInterfaceParametersFromProject();
                if (extReset == true)
                {
                    checkboxExtReset.IsEnabled = false;
                    checkboxExtReset.IsChecked = true;
                }
                
                groupDaisyChain.Visibility = jtagVisibility;
                clockSettings.Visibility = clockVisibility;
            }
            catch (CoreException exception)
            {
                ATServiceProvider.StatusService.ReportStatusInteractive(exception.Status);
            }
        }


        private void CreateBinding(TextBox textbox, string path, int maxValue)
        {
            Binding bitBinding = new Binding { Source = this, Path = new PropertyPath(path) };
            IntRangeRule intRule = new IntRangeRule { Max = maxValue, Min = 0 };
            bitBinding.ValidationRules.Add(intRule);
            textbox.SetBinding(TextBox.TextProperty, bitBinding);
        }
        
        /// <summary>
        /// Any frequency change from the clock control is saved at once.
        /// </summary>
        private void mClockSettings_FrequencyChanged(object sender, ClockSettings.FrequencyChangedEventArgs e)
        {
            SavePropertiesToProject();
        }

        /// <summary>
        /// On a tool change, the old tool's settings are saved first, then the page switches to the
        /// new tool and reloads its chapter, interface list and visibility.
        /// </summary>
        private void comboTargets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboTools == null)
                return;
            IKnownTool tool = comboTools.SelectedItem as IKnownTool;
            if (tool != null)
            {
                if (!String.IsNullOrEmpty(currentToolType))
                {
                    // This save has to happen before currentToolType changes, because
                    // SavePropertiesToProject uses that field as the chapter key.
                    SavePropertiesToProject();
                }
                currentToolType = tool.ToolInfo.Type;
                var hk = GetInterfaceHistoryKey(currentToolType);
                if (interfacehistory.ContainsKey(hk))
                {
                    currentInterfaceName = interfacehistory[hk];
                }
                // Identity fields are stored before the reload, and
                // ReadToolSettingsFromProjectFile carries them over into the rebuilt settings.
                editedProperties.setToolType(tool.ToolInfo.Type);
                editedProperties.setToolSerial(tool.ToolSerialNumber);
                editedProperties.setToolName(tool.ToolName);
                debugPropertySetter("avrtool", currentToolType);
                ReadToolSettingsFromProjectFile();
                // The interface name is then taken from the reloaded InterfaceName tool option.
                currentInterfaceName = editedProperties.GetToolOptionString("InterfaceName");
                UpdateInterfaceList(currentdeviceName, tool);
                // The programming-only warning is hidden while the interface list has entries but
                // none is selected.
                if (comboInterface.SelectedItem == null && comboInterface.HasItems)
                {
                    programmingonlywarninglabel.Visibility = Visibility.Hidden;
                }
            }
            UpdateVisibility();
        }

        /// <summary>
        /// Rebuilds the interface combo from interfaces that the tool, its SDK and the device all
        /// support, then restores the saved interface where possible. It does nothing without a
        /// combo, a device service or a tool, and with no ToolSdk no interface is listed.
        /// </summary>
        private void UpdateInterfaceList(string deviceName, IKnownTool t)
        {
            if (comboInterface == null || ATServiceProvider.DeviceService == null || t == null) return;
            var tool = t.ToolInfo;
            // Clearing the items can raise comboInterface_SelectionChanged, which overwrites
            // currentInterfaceName, so the name is saved first.
            var saveCurrentInterfaceName = currentInterfaceName;
            comboInterface.Items.Clear();
            comboInterface.SelectedItem = null;
            var device = ATServiceProvider.DeviceService.GetDeviceFromName(deviceName);
            if (device == null) return;
            // Debugging interfaces come before programming ones, so the first match for a device
            // interface type prefers the debugging version.
            var ltmp = tool.DebuggingInterfaces.ToList();
            ltmp.AddRange(tool.ProgrammingInterfaces);
            foreach (var deviceInterface in device.Interfaces)
            {
                var tmpinterfaces = from iface in ltmp where t.ToolSdk!=null && (iface.InterfaceTypeList.Contains(deviceInterface.Type) && t.ToolSdk.SupportsInterface(iface.Name)) select iface;
                if (tmpinterfaces.Any())
                {
                    var item = tmpinterfaces.First();
                    comboInterface.Items.Add(item);
                    if (item.Name == saveCurrentInterfaceName)
                        comboInterface.SelectedItem = item;                        
                }
            }
            // A single candidate is selected automatically. With several, the one whose text
            // matches the saved name is chosen, or none if nothing matches.
            if (comboInterface.Items.Count == 1)
            {
                comboInterface.SelectedItem = comboInterface.Items.GetItemAt(0);
            }else if (comboInterface.Items.Count > 0)
            {
                // DefaultIfEmpty(null) makes an empty sequence still give null.
                var matched_item =comboInterface.Items.OfType<IProgDbgInterface>().DefaultIfEmpty(null).FirstOrDefault(n => n.ToString() == saveCurrentInterfaceName);
                comboInterface.SelectedItem = matched_item;
            }

        }

        /// <summary>
        /// Shows the erase key box only when the chosen rule is one of the SAML11 CE codes, 30 to
        /// 32. Items are the caption and code pairs of EraseOnLaunchRules.
        /// </summary>
        private void comboErase_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = comboBoxChipErase.SelectedItem;

            if(item==null)
                return;
            var val = ((KeyValuePair<string, int>)item).Value;
            if(eraseKey != null)
                eraseKey.Visibility = val == 30 || val == 31 || val == 32 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Stores the selected interface name, refreshes the interface groups, adjusts the erase
        /// rules and saves. A null selection gives the name "".
        /// </summary>
        private void comboInterface_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var temp = comboInterface.SelectedItem as IProgDbgInterface;
            InterfaceName = currentInterfaceName = temp == null ? "" : temp.Name;
            UpdateToolInterfaceUI();
            editedProperties.SetInterface(currentInterfaceName);
            // debugWIRE drops full chip erase and keeps the program-area rule. Other named
            // interfaces restore full chip erase unless the device family contains SAMB.
            if (currentInterfaceName == "debugWIRE")
            {
                EraseOnLaunchRules.Remove("Erase entire chip");
                EraseOnLaunchRules["Erase only program area"] = 1;
            } else if (!string.IsNullOrEmpty(currentInterfaceName) && !(ATServiceProvider.DeviceService.GetDeviceFromName(currentdeviceName).Family.Contains("SAMB")))
            {
                EraseOnLaunchRules["Erase entire chip"] = 0;
            }
            // ISP drops the program-area-only rule.
            if (currentInterfaceName == ToolDeviceInterfaceName.Isp) EraseOnLaunchRules.Remove("Erase only program area");
            if(currentInterfaceName!=null)
                debugPropertySetter("avrtoolinterface", currentInterfaceName);
            SavePropertiesToProject();

            // Visibility runs last so that it resolves the stored erase rule against the adjusted
            // list.
            UpdateVisibility();
        }

        /// <summary>
        /// The RAM programming checkbox stores "true" or "false" under ProgFlashFromRam.
        /// </summary>
        private void checkBoxUseRamProgging_Checked(object sender, RoutedEventArgs e)
        {
            SetToolProp("ProgFlashFromRam", "true");
        }

        private void checkBoxUseRamProgging_Unchecked(object sender, RoutedEventArgs e)
        {
            SetToolProp("ProgFlashFromRam", "false");
        }

        /// <summary>
        /// Each edit of the snippet address is stored as typed, without validation.
        /// </summary>
        private void RamSnippetAddress_TextChanged(object sender, RoutedEventArgs e)
        {
            SetToolProp("RamSnippetAddress",ramSnippetAddress.Text);
        }

        /// <summary>
        /// The erase key is only written when its box is visible, which SavePropertiesToProject
        /// checks.
        /// </summary>
        private void eraseKey_TextChanged(object sender, RoutedEventArgs e)
        {
            SavePropertiesToProject();
        }


        /// <summary>
        /// The cache flash checkbox stores "true" or "false" under CacheFlash.
        /// </summary>
        private void checkBoxCacheFlash_Checked(object sender, RoutedEventArgs e)
        {
            SetToolProp("CacheFlash", "true");
        }

        private void checkBoxCacheFlash_Unchecked(object sender, RoutedEventArgs e)
        {
            SetToolProp("CacheFlash", "false");
        }

        /// <summary>
        /// Writes one project property and saves. Only a real change sets _isDirty, so the chapter
        /// is rewritten only in that case.
        /// </summary>
        private void SetToolProp(string prop, string val)
        {
            debugPropertySetter(prop, val);
            SavePropertiesToProject();
        }

        /// <summary>
        /// The uncached range is stored as typed, without validation.
        /// </summary>
        private void textBoxUncachedRange_TextChanged(object sender, RoutedEventArgs e)
        {
            SetToolProp("UncachedRange", textBoxUncachedRange.Text);
        }

        /// <summary>
        /// Stores the external reset, chain membership, devices and instruction bits before and
        /// after the target, the selected index, the clock and the chain string. It does this only
        /// for the JTAG interface. A null index counts as 0.
        /// </summary>
        private void UpdateJtagChain(bool enable)
        {
            if (currentInterfaceName == ToolDeviceInterfaceName.Jtag)
            {
                var reset = checkboxExtReset.IsChecked == true ? "true" : "false";
                var chainProperties = JtagDaisyChainHelper.GetChainedDevicesAsJtagChainProperties(SelectedDeviceIndex ?? 0, ChainedDevices);
                var s = JtagDaisyChainHelper.GetChainedDevicesAsString(ChainedDevices);
                // SetJtagChain's result decides whether the next save writes the chapter.
                _isDirty = editedProperties.SetJtagChain(reset, enable ? "true" : "false", chainProperties.devicesBefore.ToString(), chainProperties.devicesAfter.ToString(), chainProperties.instrBitsBefore.ToString(), chainProperties.instrBitsAfter.ToString(), (SelectedDeviceIndex ?? 0).ToString(), clockSettings.Frequency, true, s);
                SavePropertiesToProject();
            }
        }

        /// <summary>
        /// Refreshes the warning labels and, once the page has loaded, writes the tool, serial
        /// number, signature and interface, plus the tool chapter when something changed. The
        /// device must resolve, since its signature is read.
        /// </summary>
        private void SavePropertiesToProject()
        {
            IKnownTool tool = comboTools.SelectedItem as IKnownTool;
            var device = ATServiceProvider.DeviceService.GetDeviceFromName(currentdeviceName);
            if (tool != null)
            {
                // isSim is also true when the current interface is one of the tool's debugging
                // interfaces, so it means debugging is possible, not only that a simulator is in
                // use.
                var isSim = tool.Name.Contains("Simulator");
                isSim = isSim || tool.ToolInfo.DebuggingInterfaces.FirstOrDefault(z => z.Name == currentInterfaceName) != null;
                if (UnsupportedWarning.Visibility == Visibility.Visible)
                {
                    programmingonlywarninglabel.Visibility = Visibility.Hidden;
                    UnsupportedWarning.Content = isSim ? "Unsupported tool/device combination" : "Unsupported - Programming only";
                }
                else
                {
                    programmingonlywarninglabel.Visibility = isSim ? Visibility.Hidden : Visibility.Visible;
                }
                // The labels above are updated even before loading finishes. Nothing is written
                // until then.
                if (!_isInitialized) return;
                debugPropertySetter("avrtool", currentToolType);
                debugPropertySetter("avrtoolserialnumber", tool.ToolSerialNumber);
                // The signature is written as upper-case hex with a 0x prefix, for example 255
                // becomes "0xFF".
                debugPropertySetter("avrdeviceexpectedsignature", $"0x{device.Signature:X}");
                if(eraseKey.Visibility == Visibility.Visible)
                    debugPropertySetter("EraseKey", eraseKey.Text);
                if (currentInterfaceName != null)
                {
                    debugPropertySetter("avrtoolinterface", currentInterfaceName);
                    var hk = GetInterfaceHistoryKey(currentToolType);
                    // Remembers this interface for the current tool and device pair.
                    interfacehistory[hk] = currentInterfaceName;
                    editedProperties.SetInterface(currentInterfaceName);
                    // The clock is only written and marked dirty when it differs from the stored
                    // debug clock.
                    if (!String.IsNullOrEmpty(currentInterfaceName))
                        if (clockSettings.Frequency != (ulong)editedProperties.GetClock(true))
                        {
                            editedProperties.SetClock((long)clockSettings.Frequency, true);
                            debugPropertySetter("avrtoolinterfaceclock", ((long)clockSettings.Frequency).ToString());
                            _isDirty = true;                            
                        }
                }
                if (_isDirty)
                {
                    // Works on a copy of the settings. The keys in projectProps are removed so
                    // they live only as separate project properties.
                    var newprops = editedProperties.getDictCopy();
                    foreach (var prop in projectProps)
                    {
                        newprops.Remove(prop);
                    }
                    projectPropertySetter(currentToolType, newprops);
                    // UpdateCommandUI(0) asks the shell to refresh command states without forcing
                    // an immediate update.
                    IVsUIShell uiShell = ATServiceProvider.GetService<SVsUIShell, IVsUIShell>();
                    if (uiShell != null) 
                        uiShell.UpdateCommandUI(0);
                }
                // The flag is cleared after every save with a tool, whether or not anything was
                // written.
                _isDirty = false;
            }
            else
            {
                if (!_isInitialized) return;
                programmingonlywarninglabel.Visibility = Visibility.Visible;
                // With no tool selected, the interface property is cleared and the
                // programming-only warning is shown.
                debugPropertySetter("avrtoolinterface", String.Empty);
            }
        }

        /// <summary>
        /// Reloads the custom programming tool fields from the project.
        /// </summary>
        public void UpdateCustomProgrammingToolOnComponentChange()
        {
            customProgrammingToolProperties.ReloadValue();
        }

        /// <summary>
        /// Switches the page to another device. An unknown device name is ignored. The tool list is
        /// refreshed first, because tool compatibility depends on the device.
        /// </summary>
        public void UpdateDebugSettingsOnDeviceChange(string newDevice)
        {
            IDevice newTargetDevice = ATServiceProvider.DeviceService.GetDeviceFromName(newDevice);
            if (newTargetDevice == null)
                return;

            currentdeviceName = newDevice;
            UpdateToolList();

            // EEPROM presence is detected by looking for any memory segment of type eeprom,
            // ignoring case.
            DeviceHasEeprom = newTargetDevice.AddressSpaces != null &&
                              newTargetDevice.AddressSpaces.SelectMany(addressSpace => addressSpace.MemorySegments).
                                  Any(segment => segment.Type.Equals("eeprom", StringComparison.InvariantCultureIgnoreCase));

            if (currentToolType != null)
            {

                // Page-erase-capable devices, except SAMB, offer incremental programming (code 4)
                // and program-area erase (code 1). Other devices lose both.
                if (editedProperties.CanErasePages(newTargetDevice) && !newTargetDevice.Family.Contains("SAMB"))
                {
                    EraseOnLaunchRules["Incremental programming"] = 4;
                    EraseOnLaunchRules["Erase only program area"] = 1;
                }
                else
                {
                    EraseOnLaunchRules.Remove("Incremental programming");
                    EraseOnLaunchRules.Remove("Erase only program area");
                }
                editedProperties.validateDeviceParams(currentdeviceName);
                // The interface list, visibility and save follow, so the new rule list and
                // interfaces are persisted together.
                UpdateInterfaceList(currentdeviceName, comboTools.SelectedItem as KnownTool);

                UpdateVisibility();
                SavePropertiesToProject();
            }
        }


        /// <summary>
        /// Builds the history key by joining the tool type and the device name with ";", for
        /// example "toolA;deviceB".
        /// </summary>
        private String GetInterfaceHistoryKey(String toolType)
        {
            return toolType + ";" + currentdeviceName;
        }

        /// <summary>
        /// Runs when the checkbox pushes a value into PreserveEeprom, and stores "true" only for a
        /// checked state.
        /// </summary>
        private void PreserveEepromCheckBox_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            debugPropertySetter("preserveEEPROM", PreserveEeprom == true ? "true" : "false");
        }

        /// <summary>
        /// Opens the help topic for this page by its F1 keyword.
        /// </summary>
        private void onHelpRequest(object sender, CanExecuteRoutedEventArgs canExecuteRoutedEventArgs)
        {
            ShellServices.Help().DisplayTopicFromF1Keyword("Teltarex.VsIde.AvrStudio.Project.ToolSettingsControl");
        }

        /// <summary>
        /// UpdateJtagChain only saves for JTAG. The extra save also covers other interfaces.
        /// </summary>
        private void checkboxExtReset_Checked(object sender, RoutedEventArgs e)
        {
            UpdateJtagChain(isDaisyChain.IsChecked == true);
            SavePropertiesToProject();
        }

        private void checkboxExtReset_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateJtagChain(isDaisyChain.IsChecked == true);
            SavePropertiesToProject();
        }

        private void checkBoxKeepTimersRunning_Checked(object sender, RoutedEventArgs e)
        {
            setTimersRunning();
        }

        private void checkBoxKeepTimersRunning_Unchecked(object sender, RoutedEventArgs e)
        {
            setTimersRunning();
        }

        /// <summary>
        /// Stores the checkbox state under KeepTimersRunning as "true" or "false".
        /// </summary>
        private void setTimersRunning()
        {
            SetToolProp("KeepTimersRunning", checkBoxKeepTimersRunning.IsChecked == true ? "true" : "false");
        }

        private void checkBoxOverrideVtor_Checked(object sender, RoutedEventArgs e)
        {
            setOverrideVtor();

        }

        private void checkBoxOverrideVtor_Unchecked(object sender, RoutedEventArgs e)
        {
            setOverrideVtor();
        }

        /// <summary>
        /// Compares against the current project value first, so unchanged values neither write nor
        /// mark the page dirty. Null and "" count as different values.
        /// </summary>
        private void debugPropertySetter(string prop, string val)
        {
            var curVal = projectPropertyGetter(prop);
            if (curVal == val) return;
            projectPropertySetter(prop, val);
            _isDirty = true;
        }
        /// <summary>
        /// Null and empty both return the default, so an explicitly empty value cannot be told
        /// apart from an unset one.
        /// </summary>
        private string debugPropertyGetter(string prop, string def)
        {
            var tmp = projectPropertyGetter(prop);
            if (string.IsNullOrEmpty(tmp)) return def;
            return tmp;
        }

        /// <summary>
        /// Stores the checkbox state under OverrideVtor as "true" or "false".
        /// </summary>
        private void setOverrideVtor()
        {
            SetToolProp("OverrideVtor", checkBoxOverrideVtor.IsChecked == true ? "true" : "false");
        }


        /// <summary>
        /// The VTOR override value is stored as typed.
        /// </summary>
        private void textBoxOverridevtor_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetToolProp("OverrideVtorValue", textBoxOverridevtor.Text);
        }

        /// <summary>
        /// Lets the user pick a stimuli file when a KnownTool is selected. The path is written
        /// directly through projectPropertySetter, so _isDirty is not changed.
        /// </summary>
        private void buttonStimulifile_Click(object sender, RoutedEventArgs e)
        {
            if (!(comboTools.SelectedItem is KnownTool)) return;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Stimuli files (*.stim)|*.stim|All Files (*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            if (dialog.ShowModal() == System.Windows.Forms.DialogResult.OK)
            {
                labelStimuliFilename.Content = dialog.FileName;                
                projectPropertySetter("StimuliFile", dialog.FileName);
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the handler to a local first means a handler removed at the same moment cannot
        /// leave a null reference between the check and the call.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler!=null)
            handler(this, new PropertyChangedEventArgs(propertyName));
        }


        private void isDaisyChain_Checked(object sender, RoutedEventArgs e)
        {
         
        }

        /// <summary>
        /// For a Segger tool, points the J-Link config file at jlink.config in the project
        /// directory. It connects to the tool, creates the device object with the current options
        /// and opens the tool's own settings dialog. If the config file exists afterwards, it is
        /// applied and the page is refreshed for the device.
        /// </summary>
        private void buttonJlinkContolPanel_click(object sender, RoutedEventArgs e)
        {
            var tool = comboTools.SelectedItem as KnownTool;
            if (tool != null && tool.IsSegger())
            {
                var dir = projectPropertyGetter("MSBuildProjectDirectory");
                var configfile = string.Empty;
                if (!string.IsNullOrEmpty(dir))
                {
                    configfile = Path.Combine(dir, "jlink.config");
                }
                var newProps = editedProperties;
                // Need to store tool info without interface
                newProps.SetToolOptionAsString("JlinkConfigFile", configfile);
                // The options are taken in target format after the config path has been set, so
                // the device object sees it.
                var optionsInTargetFormat = newProps.GetOptionsInTargetFormat(true);
                IStatus status;
                // Connecting reports through status. The device object and dialog are only
                // attempted when the connection succeeded.
                tool.ToolSdk.ConnectWithStatus(out status);
                if (status.IsOk())
                {
                    var device = ATServiceProvider.DeviceService.GetDeviceFromName(currentdeviceName);
                    IStatus statuss;
                    tool.CreateDeviceObject(out statuss, device.Name, null, optionsInTargetFormat );
                    if (statuss.IsOk())
                    {
                        tool.ShowToolSpecificSettingsDialog();
                    }   
                    // The tool is disconnected only after a successful connect.
                    tool.ToolSdk.Disconnect();
                }
                if (File.Exists(configfile))
                {
                    newProps.SetToolOptionAsString("JlinkConfigFile", configfile);
                    editedProperties = newProps;
                    UpdateDebugSettingsOnDeviceChange(currentdeviceName);
                }
            }
        }

        /// <summary>
        /// Asks the tool to detect the JTAG chain on the selected interface. The results replace
        /// ChainedDevices only when the user accepts them. A null or failed status shows the error,
        /// and zero devices leaves the configuration unchanged.
        /// </summary>
        private void DaisyChainDetect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                KnownTool tool = comboTools.SelectedItem as KnownTool;
                if (tool != null)
                {
                    // The busy cursor is cleared on the normal path and again when a CoreException
                    // is caught.
                    Cursor = Cursors.AppStarting;
                    IStatus status;
                    var ifaname = comboInterface.SelectedItem;
                    var devices = tool.DetectDevices(ifaname.ToString(), out status);
                    if (status == null || !status.IsOk())
                    {
                        MessageBox.Show(string.Format("An error occured: {0}", status?.Message), "JTAG Chain Detection", MessageBoxButton.OK);
                    }
                    else if(devices.Count() > 0)
                    {
                        // if ok ask if user wants to use the results. 
                        if (MessageBox.Show(string.Format("Detected {0} chained devices. Verify the IR length of the detected devices and update manually if needed. Select the device representing your target and then save the project.", devices.Count()), "JTAG Chain Detection", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            // Assigning the list goes through the ChainedDevices setter, which
                            // keeps the selected index and rewrites the stored chain.
                            ChainedDevices = JtagDaisyChainHelper.GetChainedDevicesFromDetectedDevicesPropertiesList(devices);
                        }
                    }else
                    {
                        MessageBox.Show("No devices detected. Your current configuration will not be changed.", "JTAG Chain Detection", MessageBoxButton.OK);
                    }
                    Cursor = null;
                }
            }
            catch (CoreException exception)
            {
                Cursor = null;
                ATServiceProvider.StatusService.ReportStatusInteractive(exception.Status);
            }
        }

        private void CheckDevice(string debuggingInterface, ProgrammingTarget target)
        {
            target.CheckDevice(debuggingInterface, target.Device.Name, null);
        }
    }
}
