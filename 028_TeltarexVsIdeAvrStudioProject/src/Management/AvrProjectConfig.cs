/*
 * Holds the per-configuration objects for the project. The abstract configuration creates its
 * property object once, through a factory that each project type supplies, and caches it for later
 * reads. The buildable configuration adds nothing to its base.
 */
using ObvaFen.Services;
using Microsoft.Build.Utilities;
using Microsoft.VisualStudio.Project;
using Teltarex.VsIde.Builder;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Xml.Xsl;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.Win32;   
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;

using VsCommands2K				= Microsoft.VisualStudio.VSConstants.VSStd2KCmdID;
using SaveSolutionOption		= Microsoft.VisualStudio.Shell.Interop.__VSSLNSAVEOPTIONS;
using SaveProjectOption			= Microsoft.VisualStudio.Shell.Interop.__VSSLNSAVEOPTIONS;
using OleUserConstants			= Microsoft.VisualStudio.OLE.Interop.Constants;
using VsShellInt8				= Microsoft.VisualStudio.Shell.Interop.IVsUIShell;
using VsSolution				= Microsoft.VisualStudio.Shell.Interop.IVsSolution;
using ErrorHandler				= Microsoft.VisualStudio.ErrorHandler;
using VsShellUtilities			= Microsoft.VisualStudio.Shell.VsShellUtilities;
using VsMenus2					= Microsoft.VisualStudio.Project.VsMenus;
namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using Microsoft.Build.Construction;
    using Microsoft.Build.Execution;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.Project;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.OLE.Interop;

    public abstract class AvrProjectConfig : ProjectConfigEx
    {
        /// <summary>
        /// Cache that the first read of ConfigurationProperties fills; it stays null until then.
        /// </summary>
        private AvrProjectConfigProperties configProperties;
        #region Globals
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>

        public AvrProjectConfig(AvrProjectNode node, string configurationName)
			: base(node, configurationName)
        {
        }
        #endregion

        #region Methods

        public AvrProjectConfigProperties Properties
        {
            get
            {
				// Casts the shared cached object, so an override of ConfigurationProperties that
				// returns a different type would make this cast throw InvalidCastException.
				return (AvrProjectConfigProperties) ConfigurationProperties;
            }
        }

        // This is used for displaying in the project property dialog
        // to get the right information for a given toolchain
        public override object ConfigurationProperties
        {
            get
            {
                // The ?? assignment creates the object once and returns the same instance on later
                // reads. If CreateConfigProperties returns null, nothing is cached and the factory
                // runs again on the next read.
                return configProperties ?? (configProperties = CreateConfigProperties());
            }
        }

        /// <summary>
        /// Each concrete configuration supplies its own properties type here; the result is what
        /// the project property dialog reads through ConfigurationProperties.
        /// </summary>
        protected abstract AvrProjectConfigProperties CreateConfigProperties();    
        #endregion
    }

    /// <summary>
    /// Passes the configuration straight to the base class and adds no behaviour of its own.
    /// </summary>
    public class AvrBuildableProjectConfig : BuildableProjectConfig
    {
        public AvrBuildableProjectConfig(ProjectConfig config)
            : base(config)
        {
        }
    }    
}
