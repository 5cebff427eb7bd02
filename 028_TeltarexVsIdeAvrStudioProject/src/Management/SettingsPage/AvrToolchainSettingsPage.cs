/*
 * Backs the Toolchain property page of an AVR project by loading the ToolchainSettings XML of the
 * selected configurations into an editor host control and writing the edited XML back. With
 * several configurations selected, GetProjectToolchainSettings folds ExtractCommonSettings over
 * them so the editor shows only what they share. ApplyChanges then strips those shared list
 * entries from each configuration with DeleteCommonFolderListSegments and merges the edit back in
 * with MergeXmlSegments. The page's dirty flag follows the control's ToolchainPropertyChanged
 * event, which is detached while settings are reloaded so that loading does not mark the page
 * dirty. Nested XML in these settings travels as escaped text, so most steps turn &lt; and &gt;
 * back into markup before parsing or after serializing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Management.LocalResources;
using Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using System.Xml.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage
{
    /// <summary>
    /// Abstract base for the toolchain page; subclasses plug in through
    /// PerformAdditionalBindOperations and PerformAdditionalOpOnExternalPropertyPageChange and get
    /// the editor control lazily from GetProjectPropertiesEditorControl.
    /// </summary>
    [CLSCompliant(false)]
    [ComVisible(true)]
    public abstract class AvrToolchainSettingsPage : AvrProjectSettingsPage
    {
        /// <summary>
        /// Status code attached to every status report this page raises, so all its errors and
        /// critical failures share one code.
        /// </summary>
        private const int ToolchainSettingsStatusCode = 21510;

        /// <summary>
        /// Result of the latest CompareXmlDocuments call: true only when the descendant counts
        /// differed and the linker library lists held different numbers of entries. ApplyChanges
        /// reads it to decide whether project references must be reloaded.
        /// </summary>
        private bool _isLibraryDifferent;

        protected AvrToolchainSettingsPage()
        {
            Name = "Toolchain";
        }

        /// <summary>
        /// Created on first request by GetProjectPropertiesEditorControl; BindProperties and
        /// ApplyChanges use it without a null check, so the control must exist before they run.
        /// </summary>
        public AvrToolchainSettingsEditorHostControl ToolchainSettingsHostCtrl { get; protected set; }

        /// <summary>
        /// Hook run near the end of BindProperties, after settings are loaded and before the dirty
        /// flag is cleared, so changes made here do not leave the page dirty.
        /// </summary>
        protected virtual void PerformAdditionalBindOperations() { }

        /// <summary>
        /// Reloads the editor after another property page changed something; does nothing until the
        /// editor control has been created.
        /// </summary>
        protected virtual void PerformAdditionalOpOnExternalPropertyPageChange()
        {
            if (ToolchainSettingsHostCtrl == null)
            {
                return;
            }

            // Invoke runs the reload synchronously on the WPF dispatcher thread, because the host
            // control must be updated from the UI thread even when the notification arrives on
            // another thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new MethodInvoker(() =>
                                                                    {
                                                                        try
                                                                        {
                                                                            // The dirty handler is detached for the reload so
                                                                            // that filling the editor programmatically is not
                                                                            // taken as a user edit, then attached again; a
                                                                            // failure before reattaching leaves it detached.
                                                                            ToolchainSettingsHostCtrl.ToolchainPropertyChanged -= OnProjectPropertiesChanged;

                                                                            string toolchainSettings = GetProjectToolchainSettings();
                                                                            ToolchainSettingsHostCtrl.LoadToolchainSettings(toolchainSettings, string.Empty);

                                                                            ToolchainSettingsHostCtrl.ToolchainPropertyChanged += OnProjectPropertiesChanged;
                                                                        }
                                                                        catch (Exception ex)
                                                                        {
                                                                            // Refresh failures are reported as errors and
                                                                            // swallowed, unlike BindProperties and ApplyChanges,
                                                                            // which rethrow.
                                                                            ATServiceProvider.StatusService.ReportStatus(new Status(ToolchainSettingsStatusCode,
                                                                                StatusSeverity.Error,
                                                                                string.Format("Could not refresh Toolchain property page UI. {0}", ex.Message), ex.InnerException));
                                                                        }                                                                        
                                                                    }));
        }

        /// <summary>
        /// Fills the editor from the selected configurations and wires up change tracking; returns
        /// quietly when no configuration is selected.
        /// </summary>
        protected override void BindProperties()
        {
            try
            {
                AvrProjectConfig config = GetCurrentProjectConfig();
                if (config == null)
                {
                    return;
                }

                //unsubscribe event handler before initializing controls, it will enable dirty state while initializing ui with config variables
                UnSubscribeEvents();

                // PTCOChanged on the first configuration's properties triggers
                // ConfigPropertiesPTCOChanged, which reloads the editor; UnSubscribeEvents just
                // removed any earlier subscription, so repeated binds keep a single handler.
                var aconfig = config.ConfigurationProperties as AvrProjectConfigProperties;
                if (aconfig != null)
                {
                    aconfig.PTCOChanged += ConfigPropertiesPTCOChanged;
                }

                // For several selected configurations this is only the part they share, with
                // differing scalar options carrying the text "null".
                string toolchainSettings = GetProjectToolchainSettings();
                ToolchainSettingsHostCtrl.LoadToolchainSettings(toolchainSettings, string.Empty);

                // Attached only after loading so that LoadToolchainSettings itself cannot raise a
                // change that marks the page dirty.
                ToolchainSettingsHostCtrl.ToolchainPropertyChanged += OnProjectPropertiesChanged;

                EnableDisableToolchainEditorControl();

                PerformAdditionalBindOperations();

                // Cleared last so that nothing done while binding, including the subclass hook,
                // counts as an unsaved change.
                IsDirty = false;
                base.BindProperties();
            }
            catch (Exception ex)
            {
                // Binding failures are reported as critical and rethrown so the caller still sees
                // the exception.
                ATServiceProvider.StatusService.ReportStatus(
                    new Status(ToolchainSettingsStatusCode, StatusSeverity.Critical,
                                            string.Format(LocalResources.Resources.CouldNotApplyChangesToProjectPropertiesForToolchainSettings, ex.Message),
                                            ex.InnerException));
                throw;
            }
        }

        /// <summary>
        /// Writes the editor's XML back to every selected configuration. One configuration is
        /// overwritten when it differs. Several are each merged with their own settings. Returns
        /// S_OK, or E_FAIL when no configuration list is available.
        /// </summary>
        protected override int ApplyChanges()
        {
            try
            {
                // The control returns the settings as an XML document; the root's child elements
                // are the individual options.
                string toolchainSettings = ToolchainSettingsHostCtrl.GetModifiedToolchainSettings();
                var xdoc = XDocument.Parse(toolchainSettings);

                // xml segment is empty, there is nothing to do
                if (xdoc.Root.Elements().Count() <= 0)
                {
                    return VSConstants.S_OK;
                }
                
                bool settingsChanged = false;
                // Fetched once up front because both the multi-configuration and the
                // single-configuration branch walk the same array.
                ProjectConfig[] configurations = GetProjectConfigurations();
                if (configurations == null)
                {
                    return VSConstants.E_FAIL;
                }
                // Captured before anything is written: this is the shared part the editor was
                // showing, and it is needed to tell shared list entries from each configuration's
                // own ones.
                string previousCommonSettings = GetProjectToolchainSettings();
                // True when any selected configuration differs from the first one, that is when an
                // "all configurations" style selection is being applied.
                if (configurations.Any(projectConfig => projectConfig != GetCurrentProjectConfig()))
                {
                    foreach (AvrProjectConfig projectConfiguration in configurations.Select(projectConfig => projectConfig as AvrProjectConfig))
                    {
                        string prevSettings = projectConfiguration.GetConfigurationProperty("ToolchainSettings", false, true);
                        // Removes the list entries that the editor showed as shared, so deletions
                        // made in the editor are not restored by the merge. Example: shared
                        // include list {A, B}, Debug holds {A, B, D}, user removes B; the edit is
                        // {A}, the stripped Debug list is {D}, and the merge gives {A, D} instead
                        // of bringing B back.
                        string prevSettingsCopy = DeleteCommonFolderListSegments(prevSettings, previousCommonSettings);
                        // The edit is the first argument, so its scalar values win. The
                        // configuration's own list entries are unioned in, and options found only
                        // in the configuration are appended. Serializing escapes the nested
                        // markup, so it is unescaped before storing.
                        string modifiedSettings =
                            MergeXmlSegments(toolchainSettings, prevSettingsCopy).ToString().Replace("&gt;", ">").Replace("&lt;", "<");
                        
                        if (!modifiedSettings.Equals(prevSettings))
                        {
                            settingsChanged = true;
                        }
                        // Every selected configuration is written and flagged for a full rebuild
                        // whether or not its text changed.
                        projectConfiguration.SetConfigurationProperty("ToolchainSettings", modifiedSettings);
                        projectConfiguration.Properties.ForceRecompile = true;
                    }
                    if (IsDirty)
                    {
                        IsDirty = false;
                    }
                    return VSConstants.S_OK;
                }
                // Single-configuration path: the stored settings are compared structurally with
                // the edit and replaced only when they differ.
                foreach (AvrProjectConfig projectConfiguration in configurations.Select(projectConfig => projectConfig as AvrProjectConfig))
                {
                    string modifiedSettings = projectConfiguration.GetConfigurationProperty("ToolchainSettings", false, true);
                    XDocument doc = null;
                    // Missing or empty stored settings leave doc null, which counts as a change
                    // below.
                    if (!string.IsNullOrEmpty(modifiedSettings))
                    {
                        doc = XDocument.Parse(modifiedSettings);
                    }
                    // CompareXmlDocuments also sets _isLibraryDifferent, which decides just below
                    // whether references are reloaded.
                    if ((doc == null) || (!CompareXmlDocuments(doc.Root, xdoc.Root)))
                    {
                        settingsChanged = true;
                    }

                    // settingsChanged is declared outside the loop, so once one configuration
                    // differs every later one in the array is written as well.
                    if (settingsChanged) { 
                        projectConfiguration.SetConfigurationProperty("ToolchainSettings", toolchainSettings);
                        if (_isLibraryDifferent)
                        {
                            // A change in the number of linker libraries can alter the project's
                            // references, so the reference container is rebuilt from the build
                            // project after the new settings are stored.
                            var rc = ProjectMgr.GetReferenceContainer();
                            rc.LoadReferencesFromBuildProject(ProjectMgr.BuildProject);
                        } 
                        projectConfiguration.Properties.ForceRecompile = true;
                    }

                }

                if (IsDirty)
                {
                    IsDirty = false;
                }
                return VSConstants.S_OK;
            }
            catch (Exception ex)
            {
                // Apply failures are reported as critical and rethrown, leaving IsDirty as it was
                // so the page still counts as modified.
                ATServiceProvider.StatusService.ReportStatus(
                    new Status(ToolchainSettingsStatusCode, StatusSeverity.Critical,
                                            string.Format(LocalResources.Resources.CouldNotApplyChangesToProjectPropertiesForToolchainSettings, ex.Message),
                                            ex.InnerException));
                throw;
            }
        }

        /// <summary>
        /// Lazily creates the host control once, passing this page to it, and returns the same
        /// instance on every later call.
        /// </summary>
        protected override Control GetProjectPropertiesEditorControl() { return ToolchainSettingsHostCtrl ?? (ToolchainSettingsHostCtrl = new AvrToolchainSettingsEditorHostControl(this)); }

        /// <summary>
        /// Called when another property page changes a setting: the editor is reloaded first, then
        /// enabled or disabled for the external-makefile state.
        /// </summary>
        protected override void ExternalPagePropertyChanged()
        {
            PerformAdditionalOpOnExternalPropertyPageChange();
            EnableDisableToolchainEditorControl();            
        }

        /// <summary>
        /// Detaches both handlers wired by BindProperties; removing a handler that was never
        /// attached does nothing, so this is safe to call before the first bind.
        /// </summary>
        private void UnSubscribeEvents()
        {
            AvrProjectConfig config = GetCurrentProjectConfig();
            if (config != null)
            {
                var aconfig = config.ConfigurationProperties as AvrProjectConfigProperties;
                if (aconfig != null)
                {
                    aconfig.PTCOChanged -= ConfigPropertiesPTCOChanged;
                }
            }

            if (ToolchainSettingsHostCtrl != null)
            {
                ToolchainSettingsHostCtrl.ToolchainPropertyChanged -= OnProjectPropertiesChanged;
            }
        }

        /// <summary>
        /// Unsubscribing here stops a page that is no longer shown from reloading or marking itself
        /// dirty.
        /// </summary>
        public override void Deactivate()
        {
            UnSubscribeEvents();
            base.Deactivate();
        }

        /// <summary>
        /// Any edit reported by the host control marks the page dirty so the property frame will
        /// call ApplyChanges.
        /// </summary>
        protected void OnProjectPropertiesChanged(object sender, EventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// The first entry of the selected configuration set serves as the current configuration;
        /// with several selected, every other one is compared against it.
        /// </summary>
        protected AvrProjectConfig GetCurrentProjectConfig()
        {
            return (AvrProjectConfig)GetProjectConfigurations().FirstOrDefault();
        }

        /// <summary>
        /// Disables the toolchain editor when the current configuration builds with an external
        /// makefile and enables it otherwise; only the first selected configuration is consulted.
        /// </summary>
        protected void EnableDisableToolchainEditorControl()
        {
            AvrProjectConfig config = GetCurrentProjectConfig();
            if (config != null)
            {
                PropertyVisibilityStatus propertyVisibilityStatus = PropertyVisibilityStatus.Enable;
                if (config.Properties.UsesExternalMakeFile)
                {
                    propertyVisibilityStatus = PropertyVisibilityStatus.Disable;
                }
                NotifyPropertyVisibilityStatus(propertyVisibilityStatus, InitiatorCode.ExternalMakeFile);
            }
        }

        /// <summary>
        /// Returns what the editor should show: the first configuration's settings, or with several
        /// configurations the options they all share. Empty when no configuration is selected.
        /// </summary>
        protected string GetProjectToolchainSettings()
        {
            var defaultProjectConfig = GetCurrentProjectConfig();
            if (defaultProjectConfig == null)
            {
                return string.Empty;
            }
            var settings = defaultProjectConfig.GetConfigurationProperty("ToolchainSettings", true, true);
            var projectConfigurations = GetProjectConfigurations();
            if (projectConfigurations == null)
            {
                return settings;
            }
            // A single configuration, or a set whose entries all equal the first, needs no
            // intersection.
            if (!projectConfigurations.Any(projectConfig => projectConfig != defaultProjectConfig))
            {
                return settings;
            }

            // Folds the intersection over the other configurations by name. Example: Debug stores
            // optimization "-O1" and Release "-Os"; the result keeps that option with the value
            // "null" and keeps list entries both contain. Once a step yields null the string
            // becomes empty, and every later step stays empty.
            foreach (var projectConfiguration in projectConfigurations.Where(projectConfig => !projectConfig.ConfigName.Equals(defaultProjectConfig.ConfigName)))
            {
                var projectConfigurationSettings = projectConfiguration.GetConfigurationProperty("ToolchainSettings", true, true);
                XElement xresult = ExtractCommonSettings(settings, projectConfigurationSettings);
                // Unescapes nested markup and strips any xmlns="" declarations that serializing
                // the rebuilt, namespace-less child elements can add.
                settings = xresult != null
                    ? xresult.ToString().Replace("&gt;", ">").Replace("&lt;", "<").Replace("xmlns=\"\"", "")
                    : string.Empty;
            }
            return settings;
        }

        /// <summary>
        /// Handles PTCOChanged on the current configuration the same way as an external page
        /// change: it reloads the editor on the UI thread with the dirty handler detached.
        /// </summary>
        private void ConfigPropertiesPTCOChanged(object sender, EventArgs e)
        {
            if (ToolchainSettingsHostCtrl == null)
            {
                return;
            }

            System.Windows.Application.Current.Dispatcher.Invoke(new MethodInvoker(() =>
            {
                try
                {
                    ToolchainSettingsHostCtrl.ToolchainPropertyChanged -= OnProjectPropertiesChanged;

                    string toolchainSettings = GetProjectToolchainSettings();
                    ToolchainSettingsHostCtrl.LoadToolchainSettings(toolchainSettings, string.Empty);

                    ToolchainSettingsHostCtrl.ToolchainPropertyChanged += OnProjectPropertiesChanged;
                }
                catch (Exception ex)
                {
                    ATServiceProvider.StatusService.ReportStatus(new Status(ToolchainSettingsStatusCode,
                        StatusSeverity.Error,
                        string.Format("Could not refresh Toolchain property page UI. {0}", ex.Message), ex.InnerException));
                }
            }));
        }

        /// <summary>
        /// Structural equality test used by ApplyChanges. Roots must share a local name, their
        /// descendant counts must match, and each descendant of a must find a same-named descendant
        /// in b with the same text.
        /// </summary>
        private bool CompareXmlDocuments(XElement a, XElement b)
        {
            // Reset on every call so a stale result from an earlier comparison is not reused.
            _isLibraryDifferent = false;

            if (a.Name.LocalName != b.Name.LocalName)
            {
                return false;
            }
            var firstInputRootNodes = a.Descendants();
            var secondInputRootNodes = b.Descendants();

            // Different descendant counts always end in false; before returning, the branch checks
            // whether the linker library lists differ in length, which is the only case that sets
            // _isLibraryDifferent.
            if (firstInputRootNodes.LongCount() != secondInputRootNodes.LongCount())
            {
                var isLinkerLibrariesChanged = false;
                // The libraries option is found by a name that contains
                // "linker.libraries.Libraries"; the first match on each side is used.
                var firstDescParam =
                    firstInputRootNodes.FirstOrDefault(desc => desc.Name.LocalName.Contains("linker.libraries.Libraries"));

                var secondDescParam =
                    secondInputRootNodes.FirstOrDefault(desc => desc.Name.LocalName.Contains("linker.libraries.Libraries"));

                int firstCount = 0;
                int secondCount = 0;
                if (firstDescParam != null && secondDescParam != null)
                {
                    IEnumerable<XNode> firstNodes = firstDescParam.Nodes();
                    if (firstNodes != null && firstNodes.LongCount() > 0)
                    {
                        XNode firstNodeData = firstNodes.FirstOrDefault();
                        XmlDocument xmlDocument = new XmlDocument();
                        // The option's first child node is reparsed on its own and its root's
                        // children are counted. Example: 2 library entries before and 3 after give
                        // counts 2 and 3, so the library flag is raised.
                        xmlDocument.LoadXml(firstNodeData.ToString());
                        firstCount = xmlDocument.ChildNodes.Item(0).ChildNodes.Count;
                    }

                    IEnumerable<XNode> secondNodes = secondDescParam.Nodes();
                    if (secondNodes != null && secondNodes.LongCount() > 0)
                    {
                        XNode secondNodeData = secondNodes.FirstOrDefault();
                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.LoadXml(secondNodeData.ToString());
                        secondCount = xmlDocument.ChildNodes.Item(0).ChildNodes.Count;
                    }
                }

                if (firstCount != secondCount)
                {
                    isLinkerLibrariesChanged = true;
                }

                if (isLinkerLibrariesChanged)
                {
                    _isLibraryDifferent = true;
                }
                return false;
            }

            // Both sequences are lazy Descendants queries, so the inner scan restarts from the top
            // of b for every node of a.
            foreach (var firstInputNode in firstInputRootNodes)
            {
                XElement secondInputNode = null;

                foreach (var secondInputRootNode in secondInputRootNodes)
                {
                    if (secondInputRootNode.Name.LocalName == firstInputNode.Name.LocalName)
                    {
                        // Many options contain a ListValues child, so for that name the parent
                        // names must match too; otherwise the first ListValues in b would be
                        // paired with every list in a.
                        if (secondInputRootNode.Name.LocalName == "ListValues")
                        {
                            if (secondInputRootNode.Parent.Name.LocalName == firstInputNode.Parent.Name.LocalName)
                            {
                                secondInputNode = secondInputRootNode;
                                break;
                            }
                        }
                        else
                        {
                            secondInputNode = secondInputRootNode;
                            break;
                        }
                    }                    
                }
                if (secondInputNode == null)
                {
                    return false;
                }
                // Individual Value elements are skipped, but an element's Value joins all of its
                // descendant text, so differences inside a list still surface at the ListValues
                // level and above.
                if (firstInputNode.Value != secondInputNode.Value && firstInputNode.Name.LocalName != "Value")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reports whether the set of linker libraries differs between two settings strings. It
        /// builds toolchain options for each through the C or C++ compiler toolchain of the current
        /// configuration. Other languages, or a missing toolchain service, give false.
        /// </summary>
        private bool CompareLinkerLibraries(string prevSettings, string currentSettings)
        {
            var settingsChanged = false;
            var toolchainName = GetConfigProperty("ToolchainName");
            var toolchainFlavour = GetConfigProperty("ToolchainFlavour");
            var language = GetConfigProperty("Language");
            var device = GetConfigProperty("avrdevice");

            var toolchainService = ATServiceProvider.ToolchainService;

            if (toolchainService != null)
            {
                if (language.Equals("C", StringComparison.OrdinalIgnoreCase))
                {
                    var compilerToolchain = toolchainService.GetCCompilerToolchain(toolchainName, toolchainFlavour);
                    if (compilerToolchain != null)
                    {
                        var prevProjectToolchainOptions = compilerToolchain.CreateProjectToolchainOptions(prevSettings, device);
                        var existingLinkerLibraries = prevProjectToolchainOptions.Linker.Libraries;

                        var nwProjectToolchainOptions = compilerToolchain.CreateProjectToolchainOptions(currentSettings, device);
                        var newLinkerLibraries = nwProjectToolchainOptions.Linker.Libraries;

                        // Except works on sets, so only libraries added or removed count: [m, c]
                        // against [c, m] is no change, and neither is a repeated entry.
                        var diff1 = existingLinkerLibraries.Except(newLinkerLibraries);
                        var diff2 = newLinkerLibraries.Except(existingLinkerLibraries);
                        if ((diff1.Count() > 0) || (diff2.Count() > 0))
                        {
                            settingsChanged = true;    
                        }
                    }
                }
                else if (language.Equals("CPP", StringComparison.OrdinalIgnoreCase))
                {
                    var compilerToolchain = toolchainService.GetCppCompilerToolchain(toolchainName, toolchainFlavour);
                    if (compilerToolchain != null)
                    {
                        var existingProjectToolchainOptions =
                            compilerToolchain.CreateProjectToolchainOptions(prevSettings, device);
                        var existingLinkerLibraries = existingProjectToolchainOptions.Linker.Libraries;

                        var newProjectToolchainOptions =
                            compilerToolchain.CreateProjectToolchainOptions(currentSettings, device);
                        var newLinkerLibraries = newProjectToolchainOptions.Linker.Libraries;

                        var diff1 = existingLinkerLibraries.Except(newLinkerLibraries);
                        var diff2 = newLinkerLibraries.Except(existingLinkerLibraries);

                        if ((diff1.Count() > 0) || (diff2.Count() > 0))
                        {
                            settingsChanged = true;
                        }
                    }
                }
            }
            return settingsChanged;
        }

        /// <summary>
        /// Removes from one configuration's settings every list entry that also occurs in the
        /// shared settings, and drops options whose list ends up empty; returns the remaining XML.
        /// </summary>
        private static string DeleteCommonFolderListSegments(string previousSettings, string commonSettings)
        {
            previousSettings = previousSettings.Replace("&gt;", ">").Replace("&lt;", "<");
            commonSettings = commonSettings.Replace("&gt;", ">").Replace("&lt;", "<");

            var prevDoc = new XmlDocument();
            prevDoc.LoadXml(previousSettings);

            var commonDoc = new XmlDocument();
            commonDoc.LoadXml(commonSettings);

            // Children of the document's first node, which is taken as the root; each child is one
            // option.
            var prevList = prevDoc.ChildNodes.Cast<XmlNode>().ToList().First()
                .ChildNodes.Cast<XmlNode>().ToList();

            var commonList = commonDoc.ChildNodes.Cast<XmlNode>().ToList().First()
                .ChildNodes.Cast<XmlNode>().ToList();

            var deleteList = new List<XmlNode>();

            foreach (var node in prevList)
            {
                XmlNode prevChildNode = null;
                XmlNode commonChildNode = null;

                if (node != null)
                {
                    // An option's first child is taken as its value list, for example a ListValues
                    // element whose children are the entries.
                    prevChildNode = node.FirstChild;
                }

                var deletePrevChildList = new List<XmlNode>();

                if (prevChildNode != null && prevChildNode.HasChildNodes)
                {
                    // Options are paired by element name with the shared settings; an option
                    // missing there keeps its whole list.
                    var commonNode = commonList.Find(x => x.Name.Equals(node.Name));
                    if (commonNode != null)
                    {
                        commonChildNode = commonNode.FirstChild;
                    }

                    // Runs only when the common entry exists and has children; an absent common
                    // entry leaves the previous list untouched.
                    if (commonChildNode != null && commonChildNode.HasChildNodes)
                    {
                        // Every entry of this configuration's list whose text equals any shared
                        // entry is collected, duplicates included. AddRange materializes the
                        // matches before removal starts, so removing nodes does not disturb the
                        // live ChildNodes being enumerated.
                        deletePrevChildList.AddRange(prevChildNode.ChildNodes.Cast<XmlNode>().SelectMany(y => commonChildNode.ChildNodes.Cast<XmlNode>(), (y, z) => new { x = y, y = z })
                            .Where(a => a.y.InnerText.Equals(a.x.InnerText)).Select(a => a.x));

                        foreach (var deletePrevChild in deletePrevChildList)
                        {
                            prevChildNode.RemoveChild(deletePrevChild);
                        }

                        // An option whose entries were all shared is removed completely. Example:
                        // own {A, B} with shared {A, B} drops the option, while own {A, B, C}
                        // keeps it with {C}.
                        if (!prevChildNode.HasChildNodes)
                        {
                            deleteList.Add(node);
                        }
                    }
                }
            }

            // Option removals are applied after the scan, once every option has been checked
            // against the shared list.
            foreach (var deleteNode in deleteList)
            {
                if (deleteNode.ParentNode != null)
                {
                    deleteNode.ParentNode.RemoveChild(deleteNode);
                }
            }

            return prevDoc.InnerXml;
        }

        /// <summary>
        /// Merges settings b into settings a with a taking precedence, building the result on a
        /// parsed copy of a; returns null when either root has no children or a has no root
        /// element.
        /// </summary>
        private static XElement MergeXmlSegments(string a, string b)
        {
            a = a.Replace("&gt;", ">").Replace("&lt;", "<");
            b = b.Replace("&gt;", ">").Replace("&lt;", "<");
            XDocument settings = XDocument.Parse(a);

            var firstDoc = new XmlDocument();
            firstDoc.LoadXml(a);

            var secondDoc = new XmlDocument();
            secondDoc.LoadXml(b);

            var firstNodeList = firstDoc.ChildNodes.Cast<XmlNode>().ToList().First()
                .ChildNodes.Cast<XmlNode>().ToList();

            var secondNodeList = secondDoc.ChildNodes.Cast<XmlNode>().ToList().First()
                .ChildNodes.Cast<XmlNode>().ToList();

            if (firstNodeList.Count == 0 || secondNodeList.Count == 0)
            {
                return null;
            }
            if (settings.Root == null)
            {
                return null;
            }
            var isListValue = false;
            // When every child of a's root has the same name, the root is treated as a list. That
            // includes a root with exactly one child.
            var parentElementName = firstNodeList.All(x => x.Name.Equals(firstNodeList.First().Name))
                ? firstNodeList.First().Name
                : "";
            if (!string.IsNullOrEmpty(parentElementName))
            {
                isListValue = true;
            }

            // List merge: texts from a in order, then texts from b not yet seen, with exact
            // duplicates dropped. Example: a {X, Y}, b {Y, Z} gives {X, Y, Z}, each written as an
            // element named like a's children.
            if (isListValue)
            {
                var combinedList = new List<string>();
                settings.Root.DescendantNodes().Remove();
                firstNodeList.ForEach(x =>
                                      {
                                          if (!combinedList.Contains(x.InnerText))
                                          {
                                              combinedList.Add(x.InnerText);
                                          }
                                      });
                secondNodeList.ForEach(x =>
                                       {
                                           if (!combinedList.Contains(x.InnerText))
                                           {
                                               combinedList.Add(x.InnerText);
                                           }
                                       });

                combinedList.ForEach(x =>
                                     {
                                         var newNode = new XElement(parentElementName);
                                         newNode.SetValue(x);
                                         settings.Root.Add(newNode);
                                     });
                return settings.Root;
            }

            // Option merge: each option of a keeps its own content unless its content is markup,
            // in which case it is merged recursively with every same-named option of b.
            foreach (XmlNode firstNode in firstNodeList)
            {
                parentElementName = firstNode.Name;
                string data = firstNode.InnerXml;
                XmlNode first = firstNode;
                XmlNode first1 = firstNode;
                // The second Where tests only the option from a, so it either keeps all same-named
                // options of b or none: it passes when the option holds child markup, meaning its
                // inner XML differs from its text.
                var innerList = secondNodeList.Where(x => x.Name.Equals(first.Name)).Where(y => !first1.InnerXml.Equals(first1.InnerText));
                foreach (var outerNode in innerList)
                {
                    XElement merged = MergeXmlSegments(firstNode.InnerXml, outerNode.InnerXml);
                    if (merged != null)
                    {
                        // When several same-named options exist in b, the last successful merge
                        // determines the value.
                        data =
                            merged
                                .ToString()
                                .Replace("&lt;", "<")
                                .Replace("&gt;", ">")
                                ;
                    }
                }

                // An empty value in a falls back to the last same-named option in b, or to "False"
                // when b has no such option.
                if (data.Length <= 0 && string.IsNullOrEmpty(data))
                {
                    XmlNode checkData = null;
                    secondNodeList.ForEach(x =>
                                            {
                                                if (x.Name.Equals(parentElementName))
                                                {
                                                    checkData = x;
                                                }
                                            });
                    data = checkData == null ? "False" : checkData.InnerXml;
                }
                // The value is set on the first element of that name at any depth, and SetValue
                // stores markup as escaped text; this is why callers unescape the serialized
                // result.
                settings.Root.Descendants(parentElementName).First().SetValue(data);
            }

            // The name test does the filtering here: options of b whose name does not occur
            // anywhere in the merged text are appended, and since Contains is a substring test, a
            // name that appears inside another name or value counts as present.
            var commonValueList =
                secondNodeList.Except(firstNodeList).Where(x => !settings.ToString().Contains(x.Name));

            foreach (var commonValueNode in commonValueList)
            {
                var newNode = new XElement(commonValueNode.Name);
                newNode.SetValue(commonValueNode.InnerXml);
                settings.Root.Add(newNode);
            }

            return settings.Root;
        }

        /// <summary>
        /// Intersects two settings strings. Lists keep the entries both share, and options whose
        /// values agree keep them. Options that differ or exist on one side only get the text
        /// "null". Returns null on empty input or on any error, which is reported.
        /// </summary>
        private static XElement ExtractCommonSettings(string a, string b)
        {
            try
            {
                if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
                {
                    return null;
                }
                a = a.Replace("&gt;", ">").Replace("&lt;", "<");
                b = b.Replace("&gt;", ">").Replace("&lt;", "<");
                XDocument settings = XDocument.Parse(a);

                var firstDoc = new XmlDocument();
                firstDoc.LoadXml(a);

                var secondDoc = new XmlDocument();
                secondDoc.LoadXml(b);

                var firstNodeList = firstDoc.ChildNodes.Cast<XmlNode>().ToList().First()
                    .ChildNodes.Cast<XmlNode>().ToList();

                var secondNodeList = secondDoc.ChildNodes.Cast<XmlNode>().ToList().First()
                    .ChildNodes.Cast<XmlNode>().ToList();

                if (firstNodeList.Count == 0 || secondNodeList.Count == 0)
                {
                    return null;
                }

                if (settings.Root == null)
                {
                    return null;
                }

                var isListValue = false;
                var parentElementName = firstNodeList.All(x => x.Name.Equals(firstNodeList.First().Name))
                ? firstNodeList.First().Name
                : "";

                if (!string.IsNullOrEmpty(parentElementName))
                {
                    isListValue = true;
                }

                // List intersection keeps the entries of a that also occur in b, in a's order
                // without duplicates. Example: {A, B, C} and {B, C, D} give {B, C}; no overlap
                // gives an empty root, not null.
                if (isListValue)
                {
                    var finalList = new List<string>();
                    settings.Root.DescendantNodes().Remove();

                    firstNodeList.ForEach(x =>
                                          {
                                              secondNodeList.ForEach(
                                                  y =>
                                                  {
                                                      if (y.InnerText.Equals(x.InnerText) &&
                                                          !finalList.Contains(y.InnerText))
                                                      {
                                                          finalList.Add(y.InnerText);
                                                      }
                                                  });
                                          });

                    finalList.ForEach(x =>
                    {
                        var newNode = new XElement(firstNodeList.First().Name);
                        newNode.SetValue(x);
                        settings.Root.Add(newNode);
                    });
                    return settings.Root;
                }

                // Keyed by option name, so each name appears once; a second option of the same
                // name in a makes Add throw, which the catch below reports and turns into null.
                var finalNodeList = new Dictionary<string, string>();
                foreach (XmlNode firstNode in firstNodeList)
                {
                    var firstHasData = false;
                    parentElementName = firstNode.Name;
                    var data = firstNode.InnerText;
                    XmlNode first = firstNode;
                    var innerList = secondNodeList.Where(second => second.Name.Equals(first.Name));

                    foreach (var outerNode in innerList)
                    {
                        // Options holding markup are intersected recursively with the first
                        // same-named option of b; a null result leaves the option out here, so it
                        // later receives "null".
                        if (!firstNode.InnerText.Equals(firstNode.InnerXml))
                        {
                            XElement common = ExtractCommonSettings(firstNode.InnerXml, outerNode.InnerXml);
                            if (common == null)
                            {
                                break;
                            }
                            data = common
                                            .ToString()
                                            .Replace("&gt;", ">")
                                            .Replace("&lt;", "<");
                            firstHasData = true;
                            break;
                        }
                        
                        // Plain values must match exactly; a mismatch moves on to the next
                        // same-named option of b, if any.
                        if (!firstNode.InnerText.Equals(outerNode.InnerText))
                        {
                            continue;
                        }
                        
                        firstHasData = true;
                        break;
                    }
                    if (firstHasData)
                    {
                        finalNodeList.Add(parentElementName, data);
                    }
                }

                // The name check does the filtering here: names from b that are not yet keys get
                // the text "null". Example: a has "-O1" and b has "-O2" for one option, so it was
                // skipped above and gets "null" now.
                var commonValueList =
                    secondNodeList.Except(firstNodeList);
                foreach (var commonValue in commonValueList)
                {
                    if (!finalNodeList.Keys.Contains(commonValue.Name))
                    {
                        finalNodeList.Add(commonValue.Name, "null");
                    }
                }

                // The same pass for a, so options present only in a also get "null"; the resulting
                // order is a's shared options, then leftovers from b, then leftovers from a.
                var commonValueList2 =
                    firstNodeList.Except(secondNodeList);
                foreach (var commonValue in commonValueList2)
                {
                    if (!finalNodeList.Keys.Contains(commonValue.Name))
                    {
                        finalNodeList.Add(commonValue.Name, "null");
                    }
                }

                // The root is cleared and rebuilt from the dictionary, so the result holds one
                // element per option name.
                settings.Root.DescendantNodes().Remove();

                finalNodeList.Keys.ToList().ForEach(x =>
                                                    {
                                                        var newNode = new XElement(x);
                                                        newNode.SetValue(finalNodeList[x]);
                                                        settings.Root.Add(newNode);
                                                    });
                return settings.Root;
            }
            catch (Exception ex)
            {
                // Errors are reported rather than rethrown; the null returned below makes
                // GetProjectToolchainSettings fall back to an empty string.
                ATServiceProvider.StatusService.ReportStatus(new Status(ToolchainSettingsStatusCode,
                    StatusSeverity.Error, String.Format("Error occurred computing the All Configuration settings. {0}",
                    ex.Message), ex.InnerException));
            }

            return null;
        }
    }
}
