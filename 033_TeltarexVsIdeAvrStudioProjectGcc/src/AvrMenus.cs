using System;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// Registers a project type's own commands with the package's menu service. The project
    /// hierarchy's nodes query and execute them (QueryStatusOnNode, ExecCommandOnNode).
    /// </summary>
    public abstract class AvrMenus
    {
        /// <summary>
        /// The package's menu service, set by the package that holds the menus.
        /// </summary>
        public OleMenuCommandService OleMenuCmdService { get; set; }

        protected abstract bool AddExtraMenuCommands();

        protected virtual void OnMenuCommand(object sender, EventArgs e)
        {
        }

        protected virtual void OnBeforeQueryStatus(object sender, EventArgs e)
        {
        }
    }
}
