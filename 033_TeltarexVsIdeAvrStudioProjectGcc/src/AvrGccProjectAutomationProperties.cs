/*
 * Exposes GCC project settings to automation clients, with every property hidden from the property
 * grid. Values are read and written through three stores. The platform settings data source holds
 * the device and tool, MSBuild project properties are accessed by name, and the active
 * configuration's properties hold the toolchain options and flavour. Some members build a fresh
 * wrapper object on each read. ShowDebuggingTab drives the UI by opening the project designer and
 * switching it to the debug settings page.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using Microsoft.VisualStudio.Project;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Properties;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    [CLSCompliant(false)]
    [ComVisible(true)]
    public class AvrGccProjectAutomationProperties : ProjectNodeProperties
    {
        private readonly AvrGCCNode projectNode;
        private readonly PlatformSettingsDataSource platformSettingsDataSource;

        public AvrGccProjectAutomationProperties(AvrGCCNode projectNode)
            : base(projectNode)
        {
            this.projectNode = projectNode;

            // The data source is captured once here, so later reads go to this instance even if
            // the node's PlatformSettings later returns another one.
            platformSettingsDataSource = projectNode.PlatformSettings;
        }

        [Browsable(false)]
        public string DeviceName { get { return platformSettingsDataSource.DeviceName; } set { platformSettingsDataSource.DeviceName = value; } }
        [Browsable(false)]
        public ToolInstanceInfo ToolInstanceInfo { get { return platformSettingsDataSource.ToolInstanceInfo; } }
        /// <summary>
        /// After the new tool type is stored, ToolInstanceInfo is read and assigned straight back,
        /// so the data source setter runs again with the updated project property in place.
        /// </summary>
        [Browsable(false)]
        public string ToolType { set { projectNode.SetProjectProperty("avrtool", value); ToolInstanceInfo toolInstanceInfo = platformSettingsDataSource.ToolInstanceInfo; platformSettingsDataSource.ToolInstanceInfo = toolInstanceInfo; } }
        /// <summary>
        /// Same write-then-reassign sequence as ToolType, for the tool interface property.
        /// </summary>
        [Browsable(false)]
        public string AvrToolInterface { set { projectNode.SetProjectProperty("avrtoolinterface", value); ToolInstanceInfo toolInstanceInfo = platformSettingsDataSource.ToolInstanceInfo; platformSettingsDataSource.ToolInstanceInfo = toolInstanceInfo; } }
        [Browsable(false)]
        public string ToolName { get { return platformSettingsDataSource.ToolName; } }

        [Browsable(false)]
        public Automation.AutomationToolchainData ToolchainData
        {
            get
            {
                // A new wrapper is created on every read, bound to whichever configuration is
                // active at that moment.
                var automationToolchainData = new Automation.AutomationToolchainData(projectNode, projectNode.ConfigurationManager.GetActiveConfigProperties());
                
                return automationToolchainData;
            }
        }

        [Browsable(false)]
        public global::ObvaFen.Extensibility.Toolchain.ProjectToolchainOptions ToolchainOptions
        {
            get { 
                return projectNode.ConfigurationManager.GetActiveConfigProperties().ToolchainOptions; 
            }
            set { 
                projectNode.ConfigurationManager.GetActiveConfigProperties().ToolchainOptions = value; 
            }
        }
        
        [Browsable(false)]
        public Automation.OptionBaseAutomation OptionBaseData
        {
            get
            {
                // Also a fresh object per read, so two reads do not return the same instance.
                return new Automation.OptionBaseAutomation(projectNode);
            }
        }

        [Browsable(false)]
        [Obsolete("Use the SDK instead to set this path")]
        public string ToolChain8BitSettingsPath 
        {
            set
            {
                // Any assignment throws, pointing callers to the toolchain SDK.
                throw new Exception("Options page for 8-bit not available, use toolchain sdk instead");
            }
        }
        
        [Browsable(false)]
        public string DebuggingTabGuid { get { return typeof(AvrDebugSettingsPage).GUID.ToString(); } }
        
        [Browsable(false)]
        public string ProjectVersion { get { return projectNode.GetProjectProperty("ProjectVersion"); } }
        
        [Browsable(false)]
        public string ToolchainFlavour 
        {
            // Reads come from the project property, while writes go to the active configuration's
            // properties object.
            get { 
                return projectNode.GetProjectProperty("ToolchainFlavour"); 
            }
            set
            {
                projectNode.ConfigurationManager.GetActiveConfigProperties().ToolchainFlavour = value;
            }
        }
        
        [Browsable(false)]
        public string ToolchainName 
        {
            get 
            { 
                return projectNode.GetProjectProperty("ToolchainName"); 
            }
        }
        
        [Browsable(false)]
        public string UseGdb
        {
            get
            {
                return projectNode.GetProjectProperty("UseGdb");
            }
            set
            {
                // Stored with SetProjectObject, unlike the other setters here, which use
                // SetProjectProperty.
                projectNode.SetProjectObject("UseGdb", value);
            }
        }


        [Browsable(false)]
        public string CustomGdbExecutablePath
        {
            set
            {
                // Setting a path also turns on the custom-path flag, and nothing in this class
                // turns it off again.
                projectNode.SetProjectProperty("UseGdbCustomPath", "true");
                projectNode.SetProjectProperty("GdbCustomPath", value);
            }
        }
        
        [Browsable(false)]
        public bool ShowDebuggingTab
        {
            set
            {
                // The assigned value is ignored; any assignment opens the designer on the debug
                // page.
                var iVsProject2 = projectNode as Microsoft.VisualStudio.Shell.Interop.IVsProject2;
                Guid guiddebugger = Guid.Empty;
                Guid guid = Microsoft.VisualStudio.VSConstants.GUID_ProjectDesignerEditor;
                // Invoke runs the UI work synchronously on the WPF application dispatcher, so the
                // setter blocks until the view has been switched.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {                    
                    var tempVsWindowFrame = (IntPtr)(-1);
                    Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame vsWindowFrame = null;
                    var project2 = iVsProject2;
                    // Cast to uint, -2 becomes 0xFFFFFFFE, the hierarchy root item id, so the
                    // project designer opens for the project itself.
                    int itemId = -2;
                    // guiddebugger is still Guid.Empty at this point, so the designer opens in its
                    // default logical view before the switch below.
                    project2.ReopenItem((uint)itemId, ref guid, null, ref guiddebugger, tempVsWindowFrame, out vsWindowFrame);
                    object view;
                    vsWindowFrame.GetProperty((int)Microsoft.VisualStudio.Shell.Interop.__VSFPROPID.VSFPROPID_DocView, out view);

                    var multiView = (Microsoft.VisualStudio.Shell.Interop.IVsMultiViewDocumentView)view;
                    var toolsGuid = typeof(AvrDebugSettingsPage).GUID;

                    guiddebugger = toolsGuid;
                    multiView.ActivateLogicalView(ref guiddebugger);
                });             
            }
        }
    }
}
