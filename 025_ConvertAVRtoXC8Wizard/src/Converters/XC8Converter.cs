/*
 * Shared base for the wizard's converters. It holds the project handle, the project node, the GCC
 * project data and a configuration helper, and each concrete converter reads these while its
 * Convert override runs. The constructor rejects missing project inputs but lets the logger be
 * absent. writeLog discards entries when no logger was given.
 */
using ConvertAVRtoXC8Wizard.Logger;
using System;

namespace ConvertAVRtoXC8Wizard.Converters
{
    public abstract class XC8Converter
    {
        #region Fields

        private ObvaFen.Services.IProjectHandle _projectHandle;
        private Teltarex.VsIde.AvrStudio.Project.Management.AvrProjectNode _projectNode;
        private Toolchain.XC8ToolchainProvider.XC8Common.GCCProject.IGCCProject _gccObject;
        private IImportSummaryLogger eventSource;
        private ConfigurationConverterHelper _configHelper;

        #endregion

        #region Methods

        /// <summary>
        /// Abstract method definition for the converters.
        /// </summary>
        public abstract void Convert();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the project handle of the AVR project in the workspace.
        /// </summary>
        public ObvaFen.Services.IProjectHandle ProjectHandle
        {

            get { return _projectHandle; }
            set { _projectHandle = value; }
        }

        /// <summary>
        /// Gets or sets the AVR project node.
        /// </summary>
        public Teltarex.VsIde.AvrStudio.Project.Management.AvrProjectNode ProjectNode
        {
            get { return _projectNode; }
            set { _projectNode = value; }
        }

        /// <summary>
        /// Gets or sets the GCC project data.
        /// </summary>
        public Toolchain.XC8ToolchainProvider.XC8Common.GCCProject.IGCCProject GccObject
        {
            get { return _gccObject; }
            set { _gccObject = value; }
        }

        /// <summary>
        /// Read-only: the logger can only be supplied through the constructor, and it may be null.
        /// </summary>
        public IImportSummaryLogger EventSource
        {
            get
            {
                return eventSource;
            }
        }

        public ConfigurationConverterHelper ConfigHelper
        {
            get { return _configHelper; }
            set { _configHelper = value; }
        }
        #endregion

        /// <summary>
        /// The checks run in parameter order, so when several inputs are null the exception names
        /// the first of gccProject, projectHandle and projectNode. Each converter gets its own new
        /// configuration helper.
        /// </summary>
        public XC8Converter(Toolchain.XC8ToolchainProvider.XC8Common.GCCProject.IGCCProject gccProject,
                            ObvaFen.Services.IProjectHandle projectHandle, Teltarex.VsIde.AvrStudio.Project.Management.AvrProjectNode projectNode, IImportSummaryLogger eventSource = null)
        {
            if (gccProject == null)
            {
                throw new ArgumentNullException("gccProject");
            }
            else if (projectHandle == null)
            {
                throw new ArgumentNullException("projectHandle");
            }
            else if (projectNode == null)
            {
                throw new ArgumentNullException("projectNode");
            }
            this.eventSource = eventSource;
            ProjectHandle = projectHandle;
            ProjectNode = projectNode;
            GccObject = gccProject;
            ConfigHelper = new ConfigurationConverterHelper();
        }

        /// <summary>
        /// With no logger, entries are dropped instead of causing an error, so converters can log
        /// without checking first.
        /// </summary>
        public void writeLog(LogEntry logs)
        {
            if (EventSource != null)
            {
                EventSource.Write(logs);
            }
        }
    }
}
