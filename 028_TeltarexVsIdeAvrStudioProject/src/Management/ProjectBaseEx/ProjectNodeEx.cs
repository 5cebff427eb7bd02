namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    using System;
    using System.Runtime.InteropServices;
    using Teltarex.Build.Editor;
    using Microsoft.Build.Utilities;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Project;
    using Microsoft.VisualStudio.Shell.Interop;

    /// <summary>
    /// This class extends ProjectNode to create the extended reference container, configuration
    /// provider, build logger, automation object and file nodes of Teltarex Studio, and to handle
    /// only the project opened events of its own project file.
    /// </summary>
    [ComVisible(true)]
    [CLSCompliant(false)]
    public abstract class ProjectNodeEx : ProjectNode
    {
        /// <summary>
        /// Initializes a new instance of the ProjectNodeEx class.
        /// </summary>
        protected ProjectNodeEx()
            : base()
        {
        }

        /// <summary>
        /// The overrides below make the reference container, configuration provider, build logger,
        /// automation object and file nodes use the extended types.
        /// </summary>
        protected override ReferenceContainerNode CreateReferenceContainerNode()
        {
            return new ReferenceContainerNodeEx(this);
        }

        protected override ConfigProvider CreateConfigProvider()
        {
            return new ConfigProviderEx(this);
        }

        protected override Logger GetBuildLogger(IVsOutputWindowPane output, IVsHierarchy hierarchy)
        {
            return new IDEBuildLoggerEx(output, this.TaskProvider, hierarchy);
        }

        public override object GetAutomationObject()
        {
            return new OAProjectEx(this);
        }

        public override FileNode CreateFileNode(ProjectElement item)
        {
            return new FileNodeEx(this, item);
        }

        public override DependentFileNode CreateDependentFileNode(ProjectElement item)
        {
            return new DependentFileNodeEx(this, item);
        }

        /// <summary>
        /// Registers data to solution event to check opening of project explicitly.
        /// Multiple instance of project creation was experienced if we rely only on hierarchy
        /// to be as project opened event. Also first hierarchy returned is of solution, and
        /// ArgumentException is raised when query call is made to it.
        /// </summary>
        protected override void OnAfterProjectOpen(object sender, AfterProjectFileOpenedEventArgs e)
        {
            // if we are not meant to raise events return early.
            if (!this.IsCurrentProjectOpenedMessage(e))
            {
                // Open events raised for other projects are dropped, so the base handler runs only
                // for this node's own file.
                return;
            }

            base.OnAfterProjectOpen(sender, e);
        }

        /// <summary>
        /// Relies on the event args being AfterProjectFileOpenedEventArgsEx. Any other args type
        /// makes the cast null and the property access throw.
        /// </summary>
        protected bool IsCurrentProjectOpenedMessage(AfterProjectFileOpenedEventArgs e)
        {
            AfterProjectFileOpenedEventArgsEx projectFileOpenedEventArgs = e as AfterProjectFileOpenedEventArgsEx;
            // The comparison is ordinal and case-sensitive against this node's FileName.
            return string.Equals(this.FileName, projectFileOpenedEventArgs.ProjectFileName);
        }
    }
}
