/*
 * Extends the base configuration provider in two ways: every configuration it builds is a
 * ProjectConfigEx, and adding configurations by name marks the project file dirty.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Properties;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx
{
    [CLSCompliant(false)]
    [ComVisible(true)]
    public class ConfigProviderEx : ConfigProvider
    {
        #region Constructors

        public ConfigProviderEx(ProjectNode manager) : base(manager)
        {
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Overrides the base factory hook, so configurations created through it are
        /// ProjectConfigEx objects bound to the same project.
        /// </summary>
        protected override ProjectConfig CreateProjectConfiguration(string configName)
        {
            return new ProjectConfigEx(ProjectMgr, configName);
        }

        public override int AddCfgsOfCfgName(string name, string cloneName, int fPrivate)
        {
            int retval = base.AddCfgsOfCfgName(name, cloneName, fPrivate);
            // The base result is returned unchanged. The file is flagged dirty regardless of that
            // result, so the new configurations are written on the next save.
            ProjectMgr.SetProjectFileDirty(true);
            return retval;
        }
        #endregion
    }
}
