/*
 * Adds a per-file custom compiler-flags property to the properties grid for dependent file nodes.
 * Reads come from the evaluated project item whose include matches this file. Writes go to the
 * file's own metadata elements, under a condition tied to the active configuration. Any real
 * change sets ForceRecompile on the active configuration, so the next build recompiles.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Build.Construction;
using Microsoft.Build.Execution;
using Microsoft.VisualStudio.Project;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    [CLSCompliant(false)]
    [ComVisible(true)]
    public class AvrGccDependentFileNodeProperties : FileNodeProperties
    {
        private const string CustomCompilationSettingName = "CustomCompilationSetting";

        private ProjectNode projectNode;
        private AvrDependentFileNode fileNode;

        public AvrGccDependentFileNodeProperties(HierarchyNode filenode, ProjectNode _projectnode)
            : base(filenode)
        {
            fileNode = (AvrDependentFileNode)(object)filenode;
            projectNode = _projectnode;
        }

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

        private string GetCustomCompilationForCurrentConfig()
        {
            string includeFilePath = fileNode.EvaluatedInclude;
            ProjectItemInstance item = projectNode.GetProjectItems()
                .Where(i => i.EvaluatedInclude == includeFilePath)
                .Single();
            return item.GetMetadataValue(CustomCompilationSettingName);
        }

        private void SetCustomCompilationForCurrentConfig(string value)
        {
            string configurationName = ((AvrGCCNode)(object)projectNode).ConfigurationManager.GetActiveConfigProperties().Name;
            // For an active configuration named Debug this yields '$(Configuration)' == 'Debug',
            // with the outer spaces trimmed.
            string condition = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", configurationName).Trim();

            foreach (ProjectMetadataElement metadata in fileNode.Metadata)
            {
                // Both sides are trimmed, so an existing element written with surrounding spaces
                // still matches instead of gaining a duplicate.
                if (metadata.Name == CustomCompilationSettingName && metadata.Condition.Trim() == condition)
                {
                    // Setting the same value again leaves ForceRecompile untouched.
                    if (metadata.Value != value)
                    {
                        metadata.Value = value;
                        SetProjectPropertyChanged((AvrProjectNode)(object)projectNode);
                    }
                    return;
                }
            }

            // No element exists for this configuration yet, so a new conditioned one is added, and
            // this always counts as a change.
            fileNode.AddMetadata(CustomCompilationSettingName, value).Condition = condition;
            SetProjectPropertyChanged((AvrProjectNode)(object)projectNode);
        }

        private static void SetProjectPropertyChanged(AvrProjectNode projectNode)
        {
            projectNode.ConfigurationManager.GetActiveConfigProperties().ForceRecompile = true;
        }
    }
}
