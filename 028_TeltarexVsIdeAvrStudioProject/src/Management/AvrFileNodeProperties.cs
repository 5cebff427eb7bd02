using System;
using System.Linq;
using Microsoft.VisualStudio.Project;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Globalization;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// AVR file node properties.
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class AvrFileNodeProperties : FileNodeProperties
    {
        private ProjectNode projectNode;
        private AvrFileNode fileNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="AvrFileNodeProperties"/> class.
        /// </summary>
        /// <param name="filenode">The filenode.</param>
        /// <param name="_projectnode">The _projectnode.</param>
        public AvrFileNodeProperties(HierarchyNode filenode, ProjectNode _projectnode)
            : base(filenode)
        {
            // The cast throws InvalidCastException if the node is not an AvrFileNode, so this
            // property page only works for AVR file nodes.
            AvrFileNode node = (AvrFileNode)filenode;
            fileNode = node;
            projectNode = _projectnode;
        }

        /// <summary>
        /// Custom Compilation Setting.
        /// </summary>
        [SRCategoryAttribute("Advanced")]
        [DisplayName("Custom Compilation Setting")]
        [Description("Sets Custom compiler flags for this file.")]
        [AutomationBrowsable(true)]
        public virtual string CustomCompilationSetting
        {
            get
            {
                return GetCustomCompilationForCurrentConfig();
            }
            set
            {
                SetCustomCompilationForCurrentConfig(value);
            }
        }

        /// <summary>
        /// Whether this file is a Link.
        /// </summary>
        [AutomationBrowsable(true)]
        public bool IsLink
        {
            get { return fileNode.IsLink(); }
        }

        /// <summary>
        /// Gets Custom Compilation setting for current project configuration.
        /// </summary>        
        /// <returns></returns>
        private string GetCustomCompilationForCurrentConfig()
        {
            var includeFilePath = fileNode.EvaluatedInclude;
            var projectItemsRef = projectNode.GetProjectItems();
            // Single() throws if no item or more than one item has this evaluated include, for
            // example when the same file is included twice.
            var projectItem = projectItemsRef.Where(i => i.EvaluatedInclude == includeFilePath).Single();
            // Reads the evaluated metadata, so only the value whose condition matches the
            // configuration currently evaluated is returned; it is empty if none is set.
            var metaData = projectItem.GetMetadataValue("CustomCompilationSetting");
            return metaData;
        }

        /// <summary>
        /// Sets the custom compiler flags for current project configuration for this file.
        /// </summary>
        /// <param name="value"></param>
        private void SetCustomCompilationForCurrentConfig(string value)
        {
            AvrProjectNode pn = (AvrProjectNode)projectNode;
            var buildOptionCode = pn.ConfigurationManager.GetActiveConfigProperties().Name;

            // Builds a condition such as "'$(Configuration)' == 'Debug'" for the active
            // configuration "Debug"; Trim removes the padding spaces so it compares equal to
            // trimmed existing conditions.
            string conditionString = string.Format(
                CultureInfo.InvariantCulture,
                " '$(Configuration)' == '{0}' ",
                buildOptionCode).Trim();

            var metaData = fileNode.Metadata;
            foreach (var p in metaData)
            {
                // Updates the existing element for this configuration only when the value differs;
                // the project is then marked dirty and a recompile is forced.
                if (p.Name == "CustomCompilationSetting" && p.Condition.Trim() == conditionString && p.Value != value)
                {
                    p.Value = value;
                    SetProjectPropertyChanged(pn);
                    projectNode.ProjectMgr.SetProjectFileDirty(true);
                    return;
                }
            }

            // Reached when no element for this configuration has a different value, including when
            // the value is already equal, so an identical duplicate element can be appended.
            fileNode.AddMetadata("CustomCompilationSetting", value).Condition = conditionString;
            SetProjectPropertyChanged(pn);
            projectNode.ProjectMgr.SetProjectFileDirty(true);
        }

        /// <summary>
        /// Sets the project property changed.
        /// </summary>
        /// <param name="projectNode"></param>
        static void SetProjectPropertyChanged(AvrProjectNode projectNode)
        {
            // Forces a recompile on the next build so the new per-file flags take effect even if
            // the sources are unchanged.
            projectNode.ConfigurationManager.GetActiveConfigProperties().ForceRecompile = true;
        }
    }
}
