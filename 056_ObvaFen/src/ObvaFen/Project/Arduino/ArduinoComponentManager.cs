/*
 * Adjusts an Arduino project's pack components, source files and include paths. ManageComponents
 * gets the project's component manager from the pack service and branches on the selected board's
 * SAM flag. For SAM boards it removes the device startup component that matches a fixed query.
 * Otherwise it deletes project files whose names match the .c, .cpp and .ld files of components
 * present in the project. Either way it then strips SAMD21 include paths, which only acts for SAM
 * boards. The static entry points wrap a one-off instance around the wizard context and project
 * handle.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Pack;

namespace ObvaFen.Project.Arduino {
    internal class ArduinoComponentManager {

        private IArduinoWizardContext wizardContext;
        private IProjectHandle projectHandle;

        public ArduinoComponentManager(IArduinoWizardContext wizardContext, IProjectHandle projectHandle)  {
            this.projectHandle = projectHandle;
            this.wizardContext = wizardContext;
        }

        internal void ManageComponents() {
            var compManager =  ATServiceProvider.PackService.GetProjectComponentManager(this.projectHandle);
            if (wizardContext.SelectedBoard.SAM) {
                RemoveComponents(compManager);
            } else {
                ManageFiles(this.projectHandle, compManager);
            }
            // Runs after both branches; RemoveDFPIncludePaths checks the SAM flag again, so
            // options of non-SAM projects are left unchanged.
            RemoveDFPIncludePaths();
        }

        internal static void ManageComponents(IArduinoWizardContext wizardContext, IProjectHandle projectHandle) {
            ArduinoComponentManager manager = new ArduinoComponentManager(wizardContext, projectHandle);
            manager.ManageComponents();
        }

        internal static void RemoveDFPIncludePaths(IArduinoWizardContext wizardContext, IProjectHandle projectHandle) {
            ArduinoComponentManager manager = new ArduinoComponentManager(wizardContext, projectHandle);
            manager.RemoveDFPIncludePaths();
        }

        void RemoveDFPIncludePaths()
        {
            if (wizardContext.SelectedBoard.SAM)  {
                // Each build configuration has its own toolchain options, so each one is read,
                // filtered through the ref call and committed back separately.
                foreach (var config in this.projectHandle.GetConfigNames()) {
                    ProjectToolchainOptions options = this.projectHandle.GetToolchainOptions(config);
                    ArduinoHacks.RemoveTheNativeDFPIncludePath(ref options);
                    this.projectHandle.Commit(options, config);
                }
           }
        }

        void RemoveComponents(IProjectComponentManager componentHandle) {
            ComponentQuery query = CreateQuery(projectHandle);
            componentHandle.RemoveComponent(query, new ComponentActionSetting(false, true, true, true));
        }

        /// <summary>
        /// Combines five conditions: a fixed vendor string, class Device, group Startup, flavor GCC
        /// and the project's current device name, so the query describes this device's startup
        /// component.
        /// </summary>
        static ComponentQuery CreateQuery(IProjectHandle project) {
            QueryCondition cd1 = Create(QueryConditionType.Vendor, "Teltarex");
            QueryCondition cd2 = Create(QueryConditionType.Class, "Device");
            QueryCondition cd3 = Create(QueryConditionType.Group, "Startup");
            QueryCondition cd4 = Create(QueryConditionType.Flavor, "GCC");
            QueryCondition cd5 = Create(QueryConditionType.DeviceOrVariant, project.DeviceName);

            ComponentQuery query = new ComponentQuery();
            query.Conditions = new QueryCondition[] { cd1, cd2, cd3, cd4, cd5 };
            return query;
        }

        static QueryCondition Create(QueryConditionType type, string value) {
            return new QueryCondition() { ConditionType = type, Value = value };
        }

        /// <summary>
        /// Matches by file name and removes only the first project file with each name.
        /// "main.c" does not match "xmain.c".
        /// </summary>
        static void ManageFiles(IProjectHandle project, IProjectComponentManager compHandle) {
            foreach (var fileName in FilesToRemove(compHandle)) {
                // Compares only the file-name part, case-sensitively with ==, so main.c in any
                // folder matches but Main.c does not; a null result means no project file has that
                // name.
                var prj = project.GetFiles().FirstOrDefault(name => Path.GetFileName(name) == fileName);
                if (!string.IsNullOrEmpty(prj))
                    project.RemoveFile(prj, true);
            }
        }
        
        static IEnumerable<string> FilesToRemove(IProjectComponentManager componentHandle) {
            IEnumerable<IProjectComponent> pComps = componentHandle.ProjectComponentsPresentInProject;
            // Extensions are compared exactly as Path.GetExtension returns them, so .C or .CPP
            // files are not selected and headers are never removed.
            string[] filesToBeFiltered = {".c", ".cpp", ".ld"};
            // Flattens every component's file list, keeps files with a filtered extension and
            // yields bare file names; a name shared by two components is yielded twice.
            return from file in (from x in pComps from file in x.Files select file)
                   select new {file, extn = Path.GetExtension(file.AbsolutePath)}
                   into e where filesToBeFiltered.Contains(e.extn) select Path.GetFileName(e.file.AbsolutePath);
        }
    }
}
