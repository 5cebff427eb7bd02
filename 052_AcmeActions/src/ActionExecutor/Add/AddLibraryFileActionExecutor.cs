/*
 * Adds a library name to the linker library list of every build configuration of a project, unless
 * that name is already there. Execute passes AddLibraryName to ModifyAllConfigurations, which
 * calls it once per configuration. When the name is a duplicate, AddLibraryName writes an INFO log
 * entry to the shared action info instead of adding it, and each duplicate overwrites that same
 * Log.
 */
using Acme.Actions.ActionInfo;
using Acme.Actions.ActionInfo.Add;
using Acme.Utils;
using ObvaFen.Extensibility.Toolchain;
using System;
using System.Linq;
using EnvDTE;
using System.Collections.Generic;

namespace Acme.Actions.ActionExecutor.Add
{
    public class AddLibraryFileActionExecutor : ComponentActionExecutor
    {
        private AddLibraryFileActionInfo addLibraryFileActionInfo;
        public AddLibraryFileActionExecutor(AddLibraryFileActionInfo addLibraryFileActionInfo)
        {
            this.addLibraryFileActionInfo = addLibraryFileActionInfo;
        }
        public override void Execute(Object projectObject)
        {
            try
            {
                dynamic toolchainManager = ((Project)projectObject).Object;
                toolchainManager.ConfigurationManager.ModifyAllConfigurations(new Action<object>(AddLibraryName));
            }
            catch (Exception e)
            {
                // The wrapper passes on the inner exception of the caught exception, not the
                // caught exception itself.
                throw new Exception(string.Format("Failed to add library file {0} to the project toolchain settings . {1}", addLibraryFileActionInfo.LibraryName, e.Message), e.InnerException);
            }
        }

        private void AddLibraryName(dynamic configProperties)
        {
            dynamic toolchainOptions = configProperties.ToolchainOptions;
            IList<string> libraires = toolchainOptions.Linker.Libraries;

            // The comparison ignores case, so "m" and "M" count as the same library.
            if (!libraires.Contains(addLibraryFileActionInfo.LibraryName, StringComparer.InvariantCultureIgnoreCase))
            {
                // Inserting at index 0 places the new library ahead of every library already in
                // the list.
                libraires.Insert(0, addLibraryFileActionInfo.LibraryName);
            }
            else
            {
                string strLog = string.Format("Library Already Present. Cannot add.{0}", addLibraryFileActionInfo.LibraryName);
                addLibraryFileActionInfo.Log = new ComponentActionLogInfo() { Status = LogStatus.INFO, StatusDescription = strLog };
            }
            // Written back so the edited library list takes effect for this configuration.
            configProperties.ToolchainOptions = toolchainOptions;
        }
    }
}
