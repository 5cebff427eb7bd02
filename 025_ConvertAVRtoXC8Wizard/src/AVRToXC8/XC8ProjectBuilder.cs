/*
 * Creates an XC8 project next to an existing AVR GCC project and then moves the GCC project's
 * files, configurations and options into it. CreateXC8Project must run first. It builds the
 * project from a template, saves the solution, resolves the project handle and node, and attaches
 * the logging sinks. ConvertProject then unloads the project, attaches a fresh MSBuild project to
 * the node, runs each converter in turn on that shared node, and reloads the project. Every
 * converter writes to the same event source, whose ConversionLog sink is saved to an XML file and
 * opened in the IDE browser when conversion ends, whether it succeeded or failed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using ConvertAVRtoXC8Wizard.Converters;
using EnvDTE;
using EnvDTE80;
using Teltarex.VsIde.AvrStudio.Project.Management;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Extensibility.Toolchain.Gcc;
using ConvertAVRtoXC8Wizard.Logger;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Services;

namespace ConvertAVRtoXC8Wizard.AVRToXC8
{
    public class XC8ProjectBuilder
    {
        #region Attributes

        AVRGccProjectData _data;
        private DTE2 _dte;
        private Project _project;
        private string _projectName;
        private IProjectHandle _projectHandle;
        private AvrProjectNode _projectNode;
        /// <summary>
        /// A fresh name is built from the current tick count on each creation and passed to the
        /// template. DeleteDefaultProjectDirectory later uses it to find that startup file.
        /// </summary>
        private string _startupFileNameWithoutExtension;
        /// <summary>
        /// Sinks handed in through RegisterSinks. They are attached to eventSource only when
        /// AddSinks runs inside CreateXC8Project, so they must be registered before that call.
        /// </summary>
        List<ILoggerSink> loggersinks = new List<ILoggerSink>();
        ImportSummaryLogger eventSource = new ImportSummaryLogger(LogSeverity.Success);
        /// <summary>
        /// Created in AddSinks and written out by SaveConversionLog, so it stays null until
        /// CreateXC8Project has run.
        /// </summary>
        ConversionLog conversionLog;
        /// <summary>
        /// Set during creation when the project folder is known, otherwise filled in by
        /// SaveConversionLog. A non-empty value means ConversionLogFilePath has already been set.
        /// </summary>
        private string logFileName;

        /// <summary>
        /// Used only to turn off the local-machine lockdown feature for the current thread just
        /// before the XML log is shown in the IDE browser.
        /// </summary>
        [DllImport("urlmon.dll")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Security.SecurityCritical]
        internal static extern Int32 CoInternetSetFeatureEnabled(Int32 FeatureEntry, [MarshalAs(UnmanagedType.U4)] Int32 dwFlags, bool fEnable);

        const Int32 FEATURE_LOCALMACHINE_LOCKDOWN = 8;
        const Int32 SET_FEATURE_ON_THREAD = 0x00000002;
        #endregion

        #region Constructors

        public XC8ProjectBuilder(DTE2 dte, AVRGccProjectData data, string projectName)
        {
            _data = data;
            _dte = dte;
            _projectName = projectName;
           
        }
        #endregion

        #region Internal Methods
        internal XC8ProjectBuilder CreateXC8Project()
        {
            // Dialogs are silenced while the template runs, and the previous setting is put back
            // right after AddFromTemplate.
            var caller = _dte.SuppressUI;
            _dte.SuppressUI = true;
            // The XC8 automation object receives the device name before the template is
            // instantiated, so the new project targets the same device as the GCC project.
            dynamic extObject = _dte.GetObject("XC8Project.Automation");
            extObject.NewProjectDeviceName = _data.DeviceName;
            var projectDirectoryPath = Path.GetDirectoryName(_data.ProjectFilePath);
            var templatePath = new StringBuilder(GetTemplate());
            _startupFileNameWithoutExtension = string.Format("main_temp_{0}", DateTime.Now.Ticks);
            // Template parameters are appended as pipe-separated key=value pairs. For template
            // path T, device D and tick count N, the string becomes
            // T|$selecteddevice$=D|$projectversion$=7.0|$StartupFileNameWithoutExtension$=main_temp_N.
            templatePath.AppendFormat("|$selecteddevice$={0}|$projectversion$=7.0|$StartupFileNameWithoutExtension$={1}", _data.DeviceName, _startupFileNameWithoutExtension);
            _dte.Solution.AddFromTemplate(templatePath.ToString(), projectDirectoryPath, _projectName, false);

            _dte.SuppressUI = caller;
            // The new project is found again by name among the solution's projects. No match means
            // creation failed, and the exception below stops the wizard.
            _project = GetProject();
            if (_project == null)
            {
                throw new InvalidOperationException(string.Format("Project with the name {0} is not found in the solution {1}", _projectName, _dte.Solution.FileName));
            }

            var solutionFileName = Path.Combine(projectDirectoryPath, _projectName + ".atsln");
            // A solution that has never been saved gets <projectName>.atsln in the GCC project's
            // directory. A solution that already has a file keeps its existing path.
            var slnFile = string.IsNullOrEmpty(_dte.Solution.FileName) ? solutionFileName : _dte.Solution.FileName;
            _dte.Solution.SaveAs(slnFile);

            // The handle and node set here are what ConvertProject and all the converters work on,
            // and the log path below reads the handle's ProjectFolder.
            assignProjectHandle();
            AddSinks();

            // With a project folder available, the log name is fixed now and stamped with
            // month-day-year and hour-minute-second. Otherwise SaveConversionLog picks the name
            // later.
            if (!string.IsNullOrEmpty(_projectHandle.ProjectFolder))
            {
                logFileName = string.Format("AVRGCCtoXC8ConversionLog-{0}.xml", DateTime.Now.ToString("MM-dd-yyyy HH-mm-ss"));
                ConversionLogFilePath = Path.Combine(_projectHandle.ProjectFolder, logFileName);
            }

            _project.Save();

            return this;
        }

        /// <summary>
        /// Deletes &lt;name&gt;.c next to the project file if it exists. It reads _project, so it
        /// works only after CreateXC8Project.
        /// </summary>
        internal void DeleteStartupFile(string startupFileNameWithoutExtension)
        {
            var startupFileName = string.Format("{0}.c", startupFileNameWithoutExtension);
            var startupFile = Path.Combine(Path.GetDirectoryName(_project.FullName), startupFileName);
            if (File.Exists(startupFile))
            {
                File.Delete(startupFile);
            }
        }

        /// <summary>
        /// Removes the template's startup file, then removes the directory only if that leaves it
        /// empty. Any failure is reported to the status service and not rethrown.
        /// </summary>
        internal void DeleteDefaultProjectDirectory(string directory)
        {
            try
            {
                DeleteStartupFile(_startupFileNameWithoutExtension);
                var dirInfo = new DirectoryInfo(directory);
                if (!Directory.EnumerateFileSystemEntries(directory).Any())
                {
                    dirInfo.Delete();
                }
            }
            catch (Exception)
            {
                ATServiceProvider.StatusService.ReportError(string.Format("Failed to delete directory after project creation, {0}", directory));
            }
        }

        /// <summary>
        /// Re-reads the project from the solution. If its Object is not an IProjectHandle, both
        /// handle and node become null. If it is a handle but not an AvrProjectNode, only the node
        /// is null.
        /// </summary>
        private void assignProjectHandle()
        {
            _project = GetProject();
            if (_project != null)
            {
                _projectHandle = _project.Object as IProjectHandle;
                _projectNode = _projectHandle as AvrProjectNode;
            }
        }

        /// <summary>
        /// When the project's Object is a ProjectNode, closes it as an unloaded solution element
        /// through IVsSolution. Errors are reported and logged but swallowed, so ConvertProject
        /// continues after a failed unload.
        /// </summary>
        public void UnloadProject()
        {
            try
            {
                if (_project != null)
                {
                    if (_project.Object is ProjectNode)
                    {
                        var pVsSolution = ATServiceProvider.GetService<SVsSolution, IVsSolution>();
                        var projectNode = _project.Object as ProjectNode;
                        pVsSolution.CloseSolutionElement((uint)__VSSLNCLOSEOPTIONS.SLNCLOSEOPT_UnloadProject, projectNode, 0);
                    }
                }
                EventSource.Write(new LogEntry(LogSeverity.Info, " Project unloaded Successfully"));
            }
            catch (Exception e)
            {
                ATServiceProvider.StatusService.ReportError(string.Format("Failed to unload project due to , {0}", e.Message));
                EventSource.Write(new LogEntry(LogSeverity.Error, " Project unload failed"));
            }
        }

        /// <summary>
        /// Selects each item directly under the Solution Explorer root whose name equals the
        /// project name, then runs Project.ReloadProject on the current selection. If nothing
        /// matched, the command acts on whatever was already selected. Failures are logged, not
        /// thrown.
        /// </summary>
        public void ReloadProject()
        {
            try
            {
                _dte.ToolWindows.SolutionExplorer.Parent.Activate();
                // Item(1) is the first root node of the hierarchy, and only its direct children
                // are checked.
                foreach (UIHierarchyItem item in _dte.ToolWindows.SolutionExplorer.UIHierarchyItems.Item(1).UIHierarchyItems)
                {
                    if (item.Name.Equals(_projectName))
                    {
                        item.Select(vsUISelectionType.vsUISelectionTypeSelect);
                    }
                }

                _dte.ExecuteCommand("Project.ReloadProject");
                EventSource.Write(new LogEntry(LogSeverity.Info, " Project reloaded successfully"));
            }
            catch (Exception e)
            {
                ATServiceProvider.StatusService.ReportError(string.Format("Failed to reload project due to , {0}", e.Message));
                EventSource.Write(new LogEntry(LogSeverity.Error, " Project reload failed"));
            }
        }

        /// <summary>
        /// Runs the steps in a fixed order between unload and reload: build context, then files
        /// with their per-file settings, then configurations and options. The start marker is
        /// written before the try. The end marker, log save and browser display run in finally for
        /// both outcomes. On failure the exception is logged as Fatal and rethrown.
        /// </summary>
        internal XC8ProjectBuilder ConvertProject()
        {
            var status = ConversionStatus.NotStarted;
            WriteProjectStart(_projectHandle.Name);
            try
            {
                UnloadProject();
                SetBuildProjectContext();
                ImportFiles();
                ImportConfigurations();          
                ReloadProject();
                EventSource.Write(new LogEntry(LogSeverity.Success, _projectHandle.Name + " Project Created Successfully", null));
                status = ConversionStatus.Success;
            }
            catch (Exception e)
            {
                ATServiceProvider.StatusService.ReportError(string.Format("Project conversion failed due to , {0}", e.Message));
                EventSource.Write(new LogEntry(LogSeverity.Fatal, _projectHandle.Name + " Project Conversion Failed: " + e.Message, e));
                status = ConversionStatus.Failure;
                throw e;
            }
            finally
            {
                WriteProjectEnd(status);
                SaveConversionLog();
                ShowConversionLogInInternalBrowser();
            }
            return this;
        }


        /// <summary>
        /// Evaluates the file at the handle's MSBuildProjectFullPath into a new MSBuild Project and
        /// puts it on the node, so every converter's BuildProject edits go to that object.
        /// </summary>
        private void SetBuildProjectContext()
        {
            var boldProject = new Microsoft.Build.Evaluation.Project(_projectHandle.GetProperty("MSBuildProjectFullPath"));
            ((ProjectNode)_projectNode).BuildProject = boldProject;
        }

        #endregion

        #region Convert Private Methods
        /// <summary>
        /// File-level settings run right after the items are added because they look up those new
        /// items by Include in BuildProject.
        /// </summary>
        private void ImportFiles()
        {
           new FilesConverter(_data.GCCProject, _projectHandle, _projectNode, EventSource).Convert();
            SetFileLevelSettings();
        }

        private void SetFileLevelSettings()
        {
            new FileLevelCompilerSettingsConverter(_data.GCCProject, _projectHandle, _projectNode, EventSource).Convert();
        }
        
        /// <summary>
        /// Configurations are added and pruned before the toolchain and build options converters
        /// run.
        /// </summary>
        private void ImportConfigurations()
        {
            new ConfigurationConverter(_data.GCCProject, _projectHandle, _projectNode, EventSource).Convert();
            ImportToolchainOptions();
            ImportBuildOptions();
        }

        private void ImportToolchainOptions()
        {
            new ProjectToolchainOptionsConverter(_data.GCCProject, _projectHandle,_projectNode, EventSource).Convert();
        }
      
        private void ImportBuildOptions()
        {
            new ProjectBuildOptionsConverter(_data.GCCProject, _projectHandle, _projectNode, EventSource).Convert();
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Returns the first project in Solution.Projects whose Name matches exactly
        /// (case-sensitive), or null if none does.
        /// </summary>
        private Project GetProject()
        {
            foreach (Project proj in _dte.Solution.Projects)
            {
                if (proj.Name == _projectName)
                {
                    return proj;
                }
            }
            return null;
        }

        /// <summary>
        /// Chooses the template zip from the GCC project's OutputType string: the Executable and
        /// StaticLibrary names map to XC8 templates. Any other value reports an error and throws
        /// NotSupportedException before any project is created. The chosen name is resolved to a
        /// path under the CandCPP language.
        /// </summary>
        private string GetTemplate()
        {
            string templateName = null;
            var projectType = _data.GCCProject.OutputType;
            if (projectType == BuildOutputArtifactType.Executable.ToString())
            {
                templateName = "xc8cprojecttemplate.zip";
            }
            else if (projectType == BuildOutputArtifactType.StaticLibrary.ToString())
            {
                templateName = "XC8StaticLibrary.zip";
            }
            else
            {
                ATServiceProvider.StatusService.ReportError("The selected project type cannot be converted to XC8 Project");
                throw new NotSupportedException("The selected project type cannot be converted to XC8 Project");
            }
            
            return ((Solution2)_dte.Solution).GetProjectTemplate(templateName, "CandCPP");
        }
        #endregion

        #region Logger 
        public string ConversionLogFilePath { get; private set; }

        /// <summary>
        /// The ConversionLog sink is registered first, followed by the sinks collected through
        /// RegisterSinks.
        /// </summary>
        private void AddSinks()
        {
            conversionLog = new ConversionLog();
            eventSource.RegisterSink(conversionLog);
            foreach (var sink in loggersinks)
            {
                eventSource.RegisterSink(sink);
            }
        }

        /// <summary>
        /// Virtual, so a subclass may return another logger. WriteProjectStart and WriteProjectEnd
        /// skip writing when it returns null.
        /// </summary>
        public virtual IImportSummaryLogger EventSource
        {
            get
            {
                return eventSource;
            }
        }

        /// <summary>
        /// Only appends to the list. Sinks added after CreateXC8Project are not registered with the
        /// event source.
        /// </summary>
        public void RegisterSinks(IEnumerable<ILoggerSink> loggerSinks)
        {
            this.loggersinks.AddRange(loggerSinks);
        }

        private void WriteProjectStart(string projectName)
        {
            if (this.EventSource != null)
            {
                this.EventSource.WriteProjectConversionStart(projectName);

            }
        }

        private void WriteProjectEnd(ConversionStatus status)
        {
            if (this.EventSource != null)
            {
                this.EventSource.WriteProjectConversionEnd(status);
            }
        }

        /// <summary>
        /// Falls back to a timestamped name in the project folder when creation did not set one,
        /// then saves the ConversionLog sink's contents to ConversionLogFilePath.
        /// </summary>
        public virtual void SaveConversionLog()
        {
            if (string.IsNullOrEmpty(logFileName))
            {
                logFileName = string.Format("AVRGCCtoXC8ConversionLog-{0}.xml",DateTime.Now.ToString("MM-dd-yyyy HH-mm-ss"));
                ConversionLogFilePath = Path.Combine(_projectHandle.ProjectFolder, logFileName);
            }

            this.conversionLog.Save(this.ConversionLogFilePath);
        }

        /// <summary>
        /// Turns off local-machine lockdown for this thread, then opens ConversionLogFilePath
        /// through the IDE web browsing service. The returned frame is not used.
        /// </summary>
        public void ShowConversionLogInInternalBrowser()
        {
            CoInternetSetFeatureEnabled(FEATURE_LOCALMACHINE_LOCKDOWN, SET_FEATURE_ON_THREAD, false);
            IVsWindowFrame ppFrame;
            ATServiceProvider.GetService<SVsWebBrowsingService, IVsWebBrowsingService>().Navigate(this.ConversionLogFilePath, 0, out ppFrame);
        }
        #endregion

    }
}
