namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Teltarex.AVRStudio.Branding.UsageExperiencePackage;
    using global::ObvaFen.Extensibility.Toolchain;
    using global::ObvaFen.Services;
    using global::ObvaFen.Services.Device;
    using global::ObvaFen.Utilities;
    using global::ObvaFen.Utilities.Shell;
    using global::ObvaFen.Utilities.ToolchainAccessService;
    using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
    using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
    using Teltarex.VsIde.AvrStudio.Project.Management;
    using Teltarex.VsIde.AvrStudio.Utils.Windows;

    using EnvDTE;

    using Microsoft.VisualStudio.PlatformUI;
    using Microsoft.VisualStudio.TemplateWizard;

    using Project = EnvDTE.Project;

    /// <inheritdoc />
    public class AssemblerProjectWizard : IAssemblerProjectWizard<AvrWizardState>
    {
        /// <summary>
        /// The device selection page.
        /// </summary>
        private readonly DeviceSelectionWizardPage _deviceSelectionPage;

        /// <summary>
        /// The project. Will be filled once the creation process is finished.
        /// </summary>
        private Project _project;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblerProjectWizard"/> class.
        /// </summary>
        public AssemblerProjectWizard()
        {
            // State must exist before the page is built, since the dialog and the page work on
            // this same State object.
            this.InitializeState();
            this._deviceSelectionPage = new DeviceSelectionWizardPage();
        }

        /// <summary>
        /// Initializes the states.
        /// </summary>
        private void InitializeState()
        {
            // Only 8-bit AVR families are offered; the device stays empty until the selection page
            // or the automation configuration fills it.
            this.State = new AvrWizardState { AllowedFamilies = DeviceFamily.Families8BitAVR, Device = string.Empty, Platform = Platforms.NONE };
        }

        /// <inheritdoc />
        public string Title
        {
            get
            {
                return Resources.AssemblerWizardTitle;
            }
        }

        /// <inheritdoc />
        /// <description>
        ///  Get called after Visual Studio has completely generated all files and items in
        ///  the project.
        /// </description>
        public void OnWizardFinished()
        {
            // Do nothing.
        }

        /// <inheritdoc />
        public bool TryCancelWizard()
        {
            return true;
        }

        /// <summary>
        /// This Event is raised when the WizardPage has a background operation in progress and after it has ended.
        /// Use this to catch events regarding the completed/failed loading and filtering of the device list.
        /// </summary>
        public event WizardPageBackgroundOperationStatusChangedEventHandler WizardPageBackgroupOperationStatusChanged;

        /// <inheritdoc />
        /// <description>
        /// Gets called after Visual Studio instantiates the wizard and before any projects or project items are created 
        /// and before the project item wizard UI is shown. It is the first thing that gets called on this interface,
        /// with no calls having been previously made.
        /// </description>
        /// <param name="automationObject">DTE instance or an object that implements IDTEWizard145 interface</param>
        /// <param name="replacementsDictionary">Get and set options affecting the wizard being run</param>
        /// <param name="runKind">Indicates if this wizard is being run to create a project or a project item</param>
        /// <param name="customParams">Parameters passed to the IWizard.RunStarted from the .vsz file.</param>
        /// <description>
        /// replacementsDictionary
        /// variable value description
        /// $rootname$ Full Name
        /// When wizard is running as a project, this parameter contains the full name of project being created. When wizard is running as an item, this parameter is the full name of the item being created. This name is a combination of name and extension. So if its a file then this will be file name with extension. This is the name of the file as indicated in the Wizard dialog box. (AssemblerProject1.asmproj)
        /// 
        /// $safeprojectname$  Safe Name
        /// When wizard is running as a project, this parameter contains the full name of project being created. When wizard is running as an item, this parameter is the full name of the item being created. This name is a combination of name and extension. So if its a file then this will be file name with extension. This is the name of the file as indicated in the Wizard dialog box. (AssemblerProject1.asmproj)
        /// 
        /// $projectname$ Project Name
        /// This is the name of the project the project item is being added to. This is an empty string if the wizard creates a project. (AssemblerProject1.asmproj)
        /// 
        /// $destinationdirectory$  Destination Directory
        /// This is the full path of the directory in which the files selected later are to be installed. This always ends in a backslash ('\') character. (D:\VS_Wizards\Templates\Projects\Destinations\CSharp\AssemblerProject1\)
        /// 
        /// $projectdirectory$  Full Project Directory
        /// This is the full path of the directory in which the project is to be created. This will not always be the same as $Destinationdirectory$, and may not exist before the wizard Visual Studio calls an interface method. For top-level projects, this path typically ends in a backslash ('\'). For projects of type Database Project or of type SetupProject, this path ends without a backslash. For projects inside a solution, this is the same as $destinationdirectory$. (D:\VS_Wizards\Templates\Projects\Destinations\CSharp\AssemblerProject1\)
        /// 
        /// $time$  Last Update Time
        /// This value is set to the system local time when Visual Studio instantiates a wizard, for example, when the wizard is not re-run for additional child projects or project items, or when the user clicks Finish. (05:46:27)
        /// 
        /// $year$  Year
        /// This is the numeric year on the machine running the wizard. Year is taken from the DateTime value m_currentTime. (2007)
        /// 
        /// $username$  User Name
        /// This is taken from %USERNAME% and set before the wizard dialog box is displayed.
        /// 
        /// $userdomain$  Domain Name
        /// This is taken from %USERDOMAIN% and set before the wizard dialog box is displayed. This is the machine name when the machine is not part of a domain. In this case, $userdomain$ will be equal to $machinename$.
        /// 
        /// $registeredorganization$ Organization
        /// This is taken from the Windows PID value HKLM\software\microsoft\windows [NT] /currentversion/RegisteredOrganization, and, if that key does not exist, the custom shell string from HKEY_LOCAL_MACHINE\ software\Microsoft\VisualStudio\8.0\Setup\cs\Sp@ShellSubstring. This value is only set once per instance of Visual Studio and is only retrieved once. If a wizard remains in memory, the actions marked "To Do" will not be repeated for subsequent wizard instances.
        /// 
        /// $machinename$  Machine Name
        /// This is taken from gethostname. This gets the local machine's name. Comes from the Computer Name tab in MyComputer Properties or from the machine host name in the network ID.
        /// 
        /// $solutiondirectory$ Solution Directory
        /// This is the full solution directory, regardless of whether were adding project to solution or if
        ///  in new solution directory. (D:\VS_Wizards\Templates\Projects\Destinations\CSharp\)
        /// 
        /// $saferootprojectname$ CSharpWizTest1
        /// </description>
        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            try
            {
                // The first custom parameter is required; an empty array or a non-string value
                // throws and ends up in the general catch, which cancels the wizard.
                string wizardScenario = ((string)customParams[0]).ToLower();

                var dte = (_DTE)ShellServices.DTE();
                // When the shell suppresses UI, for example under automation, no dialog can be
                // shown, so the device comes from the automation configuration instead.
                bool suppressUI = dte.SuppressUI;

                if (suppressUI == false)
                {
                    AvrControlHost dialog = new AvrControlHost(this.State, (IAvrWizardPage<AvrWizardState>)this._deviceSelectionPage);
                    dialog.SetDteMainWindowAsOwner();
                    bool? result = dialog.ShowModal();

                    // A null result counts as a cancel just like an explicit false, so closing the
                    // dialog any way other than confirming aborts creation.
                    if (!result.HasValue || !result.Value)
                    {
                        throw new WizardCancelledException("AVR Assembler project wizard was cancelled by the user.");
                    }
                }
                else
                {
                    this.State.Device = AutomationConfiguration.Instance.NewProjectDeviceName;
                }

                // The wizard-only keys are removed before the project file is customized, so they
                // are never substituted into the generated files.
                RemoveCustomParameters(replacementsDictionary);
                this.PerformCustomChangesToProjectFile(replacementsDictionary);
            }
            catch (WizardCancelledException ex)
            {
                // A user cancel is reported as information, not as an error, and is then rethrown
                // unchanged so the template engine stops generation.
                var status = new Status(11000, StatusSeverity.Information, ex.Message);
                ATServiceProvider.StatusService.ReportStatus(status);

                // Files already written to the destination directory are removed so a cancelled
                // wizard leaves nothing behind.
                this.DeleteProjectFile(replacementsDictionary["$destinationdirectory$"]);
                throw;
            }
            catch (Exception ex)
            {
                string exceptionMessage = string.Format("An error occured in the AVR Assembler Project Wizard. The wizard execution will be cancelled. {0}", ex.Message);
                // Any other failure is shown to the user and converted into a
                // WizardCancelledException, which makes the template engine abort instead of
                // failing with an unexpected exception type.
                var status = new Status(11000, StatusSeverity.Error, exceptionMessage, ex.InnerException) { InteractiveMessageTitle = this.Title };
                ATServiceProvider.StatusService.ReportStatusInteractive(status);

                // This lookup throws if the key is absent, which would replace the cancel
                // exception with a KeyNotFoundException.
                this.DeleteProjectFile(replacementsDictionary["$destinationdirectory$"]);
                throw new WizardCancelledException(exceptionMessage);
            }
        }

        /// <summary>
        /// Delete the project file.
        /// </summary>
        /// <param name="dir">The directory where the project file is.</param>
        private void DeleteProjectFile(string dir)
        {
            // Delete the file if a wizard exception occurred.
            try
            {
                // A null or empty dir, or a root path with no parent, throws here and is swallowed
                // by the catch below.
                var projectDir = new DirectoryInfo(dir);
                var parentDir = projectDir.Parent;

                // When the project folder sits inside a folder of the same name that holds nothing
                // else (solution folder plus project folder), the whole outer folder is removed.
                // For example, with ...\Proj\Proj\ as the only subfolder of ...\Proj\, ...\Proj\
                // is deleted.
                if (parentDir.Name == projectDir.Name && parentDir.GetDirectories().Count() == 1)
                {
                    parentDir.Delete(true);
                }
                else
                {
                    projectDir.Delete(true);
                }
            }
            catch (Exception)
            {
                // Swallow all exceptions in this clean up case. It's hard to imagine a case where
                // a wizard exception occurs which we might then not be able to recover from.
            }
        }

        /// <summary>
        /// Removes the wizard specific parameters from the replacements dictionary.
        /// </summary>
        /// <param name="replacementsDictionary">The replacements dictionary.</param>
        private static void RemoveCustomParameters(IDictionary<string, string> replacementsDictionary)
        {
            replacementsDictionary.Remove("$selecteddevice$");
            replacementsDictionary.Remove("$GlobalToolchainPath$");
        }

        /// <inheritdoc />
        /// <description>
        /// Call after ProjectItem has finish generating
        /// </description>
        public void ProjectFinishedGenerating(Project project)
        {
            _project = project;
        }

        /// <inheritdoc />
        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
            // Do nothing.
        }

        /// <inheritdoc />
        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }

        /// <inheritdoc />
        public void BeforeOpeningFile(ProjectItem projectItem)
        {
            // Do nothing.
        }

        /// <inheritdoc />
        public void RunFinished()
        {
            // The metric is only sent for projects of this package's own automation type; other
            // project objects are skipped silently.
            var project = _project as Management.ProjectBaseEx.OAProjectEx;

            if (project != null)
            {
                var metricService = ATServiceProvider.GetService<SMetricService, IMetricService>();
                MetricHelpers.SendMetricAsync(project, metricService);
            }
        }

        /// <summary>
        /// Perform the custom changes to the project file.
        /// </summary>
        /// <param name="replacementsDictionary">The replacements dictionary.</param>
        private void PerformCustomChangesToProjectFile(Dictionary<string, string> replacementsDictionary)
        {
            // The device chosen in RunStarted has to be set by this point, since it is written
            // into the project file replacements here.
            ProjectFileCustomizer.PerformCustomChangesToProjectFile(ref replacementsDictionary, this.State.Device, false);

            // The literal is substituted for the $includefile$ token in the template.
            replacementsDictionary["$includefile$"] = "($IncludeFile)";
        }

        #region IAvrWizard<AvrWizardState> Members

        /// <inheritdoc />
        /// <description>
        /// Gets the wizard pages.
        /// </description>
        IList<IAvrWizardPage<AvrWizardState>> IAvrWizard<AvrWizardState>.Pages
        {
            get
            {
                // A new list is returned on each read, so callers cannot change the wizard's page
                // set through it.
                return new List<IAvrWizardPage<AvrWizardState>>
                    {
                        (IAvrWizardPage<AvrWizardState>)this._deviceSelectionPage,
                    };
            }
        }

        #endregion

        #region IAssemblerProjectWizard<AvrWizardState> Members

        /// <inheritdoc />
        public event WizardStateChangedEventHandler<AvrWizardState> WizardUserStateChanged;

        /// <inheritdoc />
        public void RaiseUserStateChanged(object sender, AvrWizardState args)
        {
        }

        /// <inheritdoc />
        /// <description>
        /// Sets the initial wizard state.
        /// </description>
        /// <param name="state">The user entered/selected settings.</param>
        public void Initialize(AvrWizardState state)
        {
            this.State = state;
        }

        /// <inheritdoc />
        public AvrWizardState State { get; set; }

        #endregion

        /// <summary>
        /// Raise the status changed event.
        /// </summary>
        private void RaiseWizardPageBackgroupOperationStatusChanged(WizardPageBackgroundOperationStatus status, int percentage, string message)
        {
            if (this.WizardPageBackgroupOperationStatusChanged != null)
            {
                // Reading the field twice is not atomic; if a handler unsubscribes between the
                // check and the call, the invocation can fail.
                this.WizardPageBackgroupOperationStatusChanged(this, new WizardPageBackgroundOperationStatusChangedEventArgs(status, percentage, message));
            }
        }

        /// <summary>
        /// Raise the wizard user state changed event.
        /// </summary>
        private void RaiseWizardUserStateChanged()
        {
            if (this.WizardUserStateChanged != null)
            {
                // Handlers receive a fresh default state, not the current State.
                this.WizardUserStateChanged(this, new AvrWizardState());
            }
        }
    }
}
