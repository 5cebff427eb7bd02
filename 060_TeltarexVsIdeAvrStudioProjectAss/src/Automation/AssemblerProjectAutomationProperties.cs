/*
 * Exposes an assembler project to automation clients through COM-visible property and helper
 * objects. The main properties class forwards device and tool settings to the project's platform
 * settings data source. It forwards toolchain name, flavour and options to the active
 * configuration's properties, looking that configuration up again on each access. Each get of
 * ToolchainData or OtherPropertiesData creates a new helper. One helper reads and writes whole
 * toolchain option sets and saves the project. The other reads and writes single entries of the
 * assembler options' extra property map and writes the options back to the active configuration.
 */
using System;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Microsoft.VisualStudio.Project;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Project.Assembler.Automation
{
    [CLSCompliant(false)]
    [ComVisible(true)]
    public class AssemblerProjectAutomationProperties : ProjectNodeProperties
    {
        /// <summary>
        /// Captured once in the constructor, so this keeps pointing at the data source the node
        /// returned at that moment.
        /// </summary>
        private readonly Management.PlatformSettingsDataSource platformSettingsDataSource;
        private readonly AssemblerNode projectNode;

        public AssemblerProjectAutomationProperties(AssemblerNode projectNode) : base(projectNode)
        {
            this.projectNode = projectNode;
            platformSettingsDataSource = projectNode.PlatformSettings;
        }

        [Browsable(false)]
        public string DeviceName
        {
            get { return platformSettingsDataSource.DeviceName; }
            set { platformSettingsDataSource.DeviceName = value; }
        }

        [Browsable(false)]
        public ToolInstanceInfo ToolInstanceInfo
        {
            get { return platformSettingsDataSource.ToolInstanceInfo; }
            set { platformSettingsDataSource.ToolInstanceInfo = value; }
        }

        [Browsable(false)]
        public string ToolType
        {
            set
            {
                // After the new tool type is stored, the tool instance info is read and assigned
                // back so the data source's setter runs again with the updated project property in
                // place.
                projectNode.SetProjectProperty("avrtool", value);
                ToolInstanceInfo instanceInfo = platformSettingsDataSource.ToolInstanceInfo;
                platformSettingsDataSource.ToolInstanceInfo = instanceInfo;
            }
        }

        [Browsable(false)]
        public string AvrToolInterface
        {
            set
            {
                // Same store-then-reassign sequence as ToolType, applied to the tool interface
                // property; both properties are write-only.
                projectNode.SetProjectProperty("avrtoolinterface", value);
                ToolInstanceInfo instanceInfo = platformSettingsDataSource.ToolInstanceInfo;
                platformSettingsDataSource.ToolInstanceInfo = instanceInfo;
            }
        }

        [Browsable(false)]
        public string ToolName
        {
            get { return platformSettingsDataSource.ToolName; }
        }

        [Browsable(false)]
        public AutomationToolchainData ToolchainData
        {
            get { return new AutomationToolchainData(projectNode); }
        }

        [Browsable(false)]
        public AssemblerToolchainOptions ToolchainOptions
        {
            // The active configuration is resolved on every call, so after a configuration switch
            // the same property reads and writes a different options object.
            get { return projectNode.ConfigurationManager.GetActiveConfigProperties().AssemblerToolchainOptions; }
            set { projectNode.ConfigurationManager.GetActiveConfigProperties().AssemblerToolchainOptions = value; }
        }

        [Browsable(false)]
        public OtherPropertiesAutomation OtherPropertiesData
        {
            // The helper receives the options object current at creation; its later SetProperty
            // writes that same object back to whichever configuration is active then.
            get { return new OtherPropertiesAutomation(projectNode, ToolchainOptions);}
        }

        [Browsable(false)]
        public string ToolchainName
        {
            get { return projectNode.ConfigurationManager.GetActiveConfigProperties().ToolchainName; }
        }

        [Browsable(false)]
        public string ToolchainFlavour
        {
            get { return projectNode.ConfigurationManager.GetActiveConfigProperties().ToolchainFlavour; }
            set { projectNode.ConfigurationManager.GetActiveConfigProperties().ToolchainFlavour = value; }
        }
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class AutomationToolchainData
    {
        readonly AssemblerNode assemblerNode;
        const string delimiter = ",";
        public AutomationToolchainData(AssemblerNode avrGccNode)
        {
            assemblerNode = avrGccNode;
        }
        public ProjectToolchainOptions GetToolchainOptions()
        {
            // Returns the node's own view of the active toolchain data, which may differ from the
            // active configuration's ToolchainOptions that SetToolchainOptions writes.
            return assemblerNode.GetActiveToolchainData();
        }
        public void SetToolchainOptions(ProjectToolchainOptions options)
        {
            assemblerNode.ConfigurationManager.GetActiveConfigProperties().ToolchainOptions = options;
            // The project is saved right after the assignment, so a change made through this
            // helper is persisted at once.
            assemblerNode.SaveProject();
        }
    }

    public class OtherPropertiesAutomation
    {
        readonly Management.AvrProjectNode _avrProjectNode;
        readonly AssemblerToolchainOptions _toolchainOptions;
        public OtherPropertiesAutomation(Management.AvrProjectNode avrProjectNode, AssemblerToolchainOptions toolchainOptions)
        {
            _avrProjectNode = avrProjectNode;
            _toolchainOptions = toolchainOptions;
        }
        /// <summary>
        /// Returns null when the key is absent; otherwise returns a new array copied from the
        /// stored list, so changing it does not alter the options.
        /// </summary>
        public string[] GetProperty(string key)
        {
            IList<string> item;
            if (!_toolchainOptions.OtherProperties.TryGetValue(key,out item))
                return null;
            return item.ToArray();
        }
        public void SetProperty(string key, string[] item)
        {
            // Replaces the whole list for the key, or adds the key if it is new; ToList throws
            // ArgumentNullException when item is null.
            _toolchainOptions.OtherProperties[key] = item.ToList();
            // Assigning the whole options object back sends the change through the active
            // configuration's setter.
            _avrProjectNode.ConfigurationManager.GetActiveConfigProperties().AssemblerToolchainOptions = _toolchainOptions;
        }
    }

}
