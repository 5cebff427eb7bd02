/*
 * A Visual Studio template wizard that turns an AVR GCC C project into an XC8 project. RunStarted
 * records the DTE, project name and destination directory, then shows the dialog. With the UI
 * suppressed, it instead takes the path from the automation singleton. It throws
 * WizardCancelledException unless the dialog is accepted. UpdateData, called from the dialog
 * whenever the path changes, checks in turn that the XC8 toolchain is installed, is version 2.20
 * or later, that the file exists, that its device is supported and that it targets the expected
 * toolchain. It reports the first failure through FeedbackMessage. RunFinished builds and converts
 * the XC8 project, then sends a usage metric.
 */
using Microsoft.VisualStudio.TemplateWizard;
using System;
using System.Windows;
using Toolchain.XC8ToolchainProvider.XC8Common;
using Toolchain.XC8ToolchainProvider.XC8Common.GCCProject;
using Toolchain.XC8ToolchainProvider.XC8Common.DeviceSupport;
using System.IO;
using ConvertAVRtoXC8Wizard.AVRToXC8;
using EnvDTE80;
using EnvDTE;
using Teltarex.AVRStudio.Branding.UsageExperiencePackage;
using ObvaFen.Services;
using ObvaFen.Extensibility.Toolchain;
using ConvertAVRtoXC8Wizard.UI;

namespace ConvertAVRtoXC8Wizard.Wizard
{
    public class AVRtoXC8Wizard : IWizard
    {
        /// <summary>
        /// The same object the dialog binds to, so validation results written here appear in the
        /// UI.
        /// </summary>
        AVRGccProjectData _data;
        string _projectName;
        string _defaultDestinationDirectory;
        DTE2 _dte;

        public AVRGccProjectData Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public AVRtoXC8Wizard()
        {
            _data = new AVRGccProjectData();
        }

        public void BeforeOpeningFile(EnvDTE.ProjectItem projectItem)
        {
        }

        public void ProjectFinishedGenerating(EnvDTE.Project project)
        {
        }

        public void ProjectItemFinishedGenerating(EnvDTE.ProjectItem projectItem)
        {
        }

        /// <summary>
        /// Same lookup as the overload below, with the toolchain name fixed.
        /// </summary>
        private ToolchainPackage GetDefaultPackage()
        {
            ToolchainPackage defaultPackage = null;
            IToolchainService service = ATServiceProvider.ToolchainService;

            if (service != null)
            {
                IToolchainPackagesManager mgr = service.GetPackagesManager("com.norvador.xc8");

                if (mgr != null)
                {
                    defaultPackage = mgr.DefaultPackage;
                }
            }
            return defaultPackage;
        }

        public void RunFinished()
        {
            // Create an XC8 AVR device project
            var xc8_proj_mgmt = new XC8ProjectBuilder(_dte, Data, _projectName);
            // The build, convert and delete steps run in this order and are outside the try below,
            // so their exceptions propagate to the template engine and no metric is logged.
            xc8_proj_mgmt.CreateXC8Project().ConvertProject().DeleteDefaultProjectDirectory(_defaultDestinationDirectory);
            try
            {
                var pkg = GetDefaultPackage();
                // An empty string when no default package is found.
                var version = (pkg != null) ? pkg.Name : String.Empty;
                var metricsService = ATServiceProvider.GetService<SMetricService, IMetricService>();
                // The null-conditional call silently skips logging when the metric service is
                // unavailable.
                metricsService?.LogAsync("project-import",new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "device", Data.DeviceName },
                    { "language", "C" },
                    { "xc8_version", version },
                    { "type", "gcctoxc8project"},
                    { "id", MetricHelpers.GetMachineId()}
                });
            }
            catch (Exception ex)
            {
                ATServiceProvider.StatusService.ReportInformation(string.Format("Unable to log XC8 conversion due to exception {0}", ex.Message));
            }
        }

        public void RunStarted(object automationObject, System.Collections.Generic.Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            _dte = (DTE2)automationObject;
            // The template engine supplies these keys; a missing key would throw
            // KeyNotFoundException.
            _projectName = replacementsDictionary["$projectname$"];
            _defaultDestinationDirectory = replacementsDictionary["$destinationdirectory$"];

            if (!ShowWizardUI(_dte.SuppressUI))
            {
                // Throwing this exception from RunStarted makes Visual Studio abandon creating the
                // project.
                throw new WizardCancelledException("Wizard was cancelled by the user");
            }
        }

        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }

        protected ToolchainPackage GetDefaultPackage(string toolchainName)
        {
            ToolchainPackage defaultPackage = null;

            IToolchainService service = ATServiceProvider.ToolchainService;

            if (service != null)
            {
                IToolchainPackagesManager mgr = service.GetPackagesManager(toolchainName);

                if (mgr != null)
                {
                    defaultPackage = mgr.DefaultPackage;
                }
            }
            return defaultPackage;
        }

        bool isToolchainSupported(ToolchainPackage selectedPackage)
        {
            var xc8Version = new XC8VersionProvider(selectedPackage);
            // Compares version components in order. For example, 2.36 passes because 36 ≥ 20,
            // while 2.10 fails.
            if (xc8Version.getXC8ToolchainVersion() >= new Version("2.20"))
            {
                return true;
            }

            return false;
        }

        internal void UpdateData(AVRGccProjectData data)
        {
            // A null argument is ignored and leaves the feedback message untouched.
            if (data != null)
            {
                // The toolchain is checked before the file, so a missing or old compiler is
                // reported even when the chosen path is valid.
                var defaultPackage = GetDefaultPackage("com.norvador.xc8");

                if (defaultPackage == null || String.IsNullOrEmpty(defaultPackage.BasePath))
                {
                    data.FeedbackMessage = "XC8 compiler is not installed, please install the latest XC8 compiler";
                    return;
                }

                if (!isToolchainSupported(defaultPackage))
                {
                    data.FeedbackMessage = "Please install XC8 compiler version 2.20 or above";
                    return;
                }

                // File.Exists also returns false for a null or empty path.
                if (!File.Exists(data.ProjectFilePath))
                {
                    data.FeedbackMessage = "Selected GCC project file is invalid, select a valid GCC C project";
                    return;
                }

                var parser = new GCCProjectFileParser(data.ProjectFilePath);
                data.GCCProject = parser.GCCProject;
                // Assigning this raises DeviceName's change event, so the dialog shows the parsed
                // device.
                data.DeviceName = parser.GCCProject.DeviceName;
                var deviceSupport = new XC8DeviceSupport();
                bool isDeviceSupported = deviceSupport.isDeviceSupported(data.DeviceName);   // check to see device for XC8 support
                // An exact, case-sensitive match on the project's toolchain identifier.
                bool isGCCProjectFile = data.GCCProject.ToolChainName == "com.Teltarex.AVRGCC8.C";

                // Valid is false if either the device name or the project is null, otherwise it
                // requires both checks to pass.
                data.Valid = data.DeviceName != null && data.GCCProject != null ? isDeviceSupported && isGCCProjectFile : false;
                if (!data.Valid)
                {
                    // The device check comes first, so a project that fails both checks gets only
                    // the device message.
                    if (!isDeviceSupported)
                    {
                        data.FeedbackMessage = "Device is not supported, cannot convert this AVR project to XC8 project";
                        return;
                    }

                    if (!isGCCProjectFile)
                    {
                        data.FeedbackMessage = "Selected project is not a GCC C project, cannot convert this AVR project to XC8 project";
                        return;
                    }
                }
                else
                {
                    data.FeedbackMessage = "";
                    data.FeedbackMessageVisibility = System.Windows.Visibility.Hidden;
                    // In the dialog flow this is the same object as Data, so the assignment
                    // changes nothing there.
                    Data = data;
                }
            }
        }
        private bool ShowWizardUI(bool SuppressUI)
        {
            bool ShowResult = false;
            // The window is built even when the UI is suppressed, because its constructor
            // subscribes the validation handler. The path assigned below therefore still runs
            // UpdateData.
            AVRtoXC8WizardUI wizardUI = new AVRtoXC8WizardUI(this);
            if (!SuppressUI)
            {
                bool? result = wizardUI.ShowModal();
                if (result.HasValue)
                {
                    // False when the dialog was cancelled or closed without OK.
                    ShowResult = result.HasValue ? (bool)result : false;
                }
            }
            else
            {
                Data.ProjectFilePath = ConvertAVRtoXC8WizardAutomation.Instance.ProjectFilePath;
                // Accepted unconditionally: with the UI suppressed, validation failures do not
                // cancel the wizard.
                ShowResult = true;
            }
            return ShowResult;
	    }

        public void OnWizardFinished()
        {
        }

        public bool TryCancelWizard()
        {
            // Always allows the wizard to be cancelled.
            return true;
        }
    }
}
