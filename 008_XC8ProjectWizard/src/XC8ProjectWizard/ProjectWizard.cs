/*
 * Drives creation of an XC8 project from a Visual Studio template. RunStarted first checks that a
 * default XC8 toolchain package exists and is version 2.20 or later. It then takes the target
 * device from a modal device-selection dialog or, when the DTE suppresses UI, from the automation
 * singleton, and writes it with a fixed project version into the template replacements. The shared
 * State carries the allowed families, the device and the supported-device predicate between the
 * wizard and its single page. ProjectFinishedGenerating stores the project so that RunFinished can
 * send a usage metric for it.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Extensibility.Toolchain;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.TemplateWizard;
using Toolchain.XC8ToolchainProvider.XC8Common;
using Toolchain.XC8ToolchainProvider.XC8Common.PackageLocator;
using Teltarex.AVRStudio.Branding.UsageExperiencePackage;
using Toolchain.XC8ToolchainProvider.XC8Common.DeviceSupport;

namespace XC8ProjectWizard
{
    public class ProjectWizard : IAvrWizard<AvrWizardState>, IWizard
    {
        /// <summary>
        /// The only page, created once and reused both by Pages and by the modal host in
        /// RunStarted.
        /// </summary>
        private readonly DeviceSelectionWizardPage _deviceSelectionPage;
        /// <summary>
        /// Set by ProjectFinishedGenerating and read by RunFinished; if it stays null, no metric is
        /// sent.
        /// </summary>
        private EnvDTE.Project _project;
        /// <summary>
        /// Lists the installed packages for a toolchain name; validateToolchain treats an empty
        /// list as no compiler installed.
        /// </summary>
        XC8PackageLocator _locator;
        public ProjectWizard()
        {
            _deviceSelectionPage = new DeviceSelectionWizardPage();
            _locator = new XC8PackageLocator();
            InitializeState();
        }

        /// <summary>
        /// The starting state allows only 8-bit AVR families, has no device chosen and uses the
        /// default platform value; RunStarted adds the supported-device predicate later.
        /// </summary>
        private void InitializeState()
        {
            State = new AvrWizardState()
            {
                AllowedFamilies = DeviceFamily.Families8BitAVR,
                Device = string.Empty,
                Platform = default(Platforms)
            };
        }

        public string Title { get { return Resources.XC8ProjectWizardTitle; } }

        /// <summary>
        /// Builds a new list on each read, but that list always holds the same page instance.
        /// </summary>
        public IList<IAvrWizardPage<AvrWizardState>> Pages { get { return new List<IAvrWizardPage<AvrWizardState>> { _deviceSelectionPage }; } }

        #region IWizard Members

        public AvrWizardState State
        {
            get;
            set;
        }

        public void BeforeOpeningFile(ProjectItem projectItem)
        {
            return;
        }

        public void ProjectFinishedGenerating(EnvDTE.Project project)
        {
            _project = project;
        }

        /// <summary>
        /// Returns the default package's base path, or an empty string when the toolchain service,
        /// its package manager or a default package is missing.
        /// </summary>
        protected string DefaultToolChainBasePath(string toolchainName)
        {
            string defaultToolchainBasePath = string.Empty;

            ToolchainPackage defaultPackage = GetDefaultPackage(toolchainName);
            if (defaultPackage != null)
            {
                defaultToolchainBasePath = defaultPackage.BasePath;
            }

            return defaultToolchainBasePath;
        }

        /// <summary>
        /// Goes from the toolchain service to the package manager for the name and then to its
        /// default package; a null at any step gives null.
        /// </summary>
        protected ToolchainPackage GetDefaultPackage(string toolchainName)
        {
            ToolchainPackage defaultToolchainPackage = null;

            var toolchainPackageManager = ATServiceProvider.ToolchainService;
            if (toolchainPackageManager != null)
            {
                var toolchainPackageManagerProvider = toolchainPackageManager.GetPackagesManager(toolchainName);
                if (toolchainPackageManagerProvider != null)
                {
                    defaultToolchainPackage = toolchainPackageManagerProvider.DefaultPackage;
                }
            }

            return defaultToolchainPackage;
        }

        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            string deviceForProject;
            DTE2 dte = (DTE2)automationObject;
            // The dictionary indexer throws KeyNotFoundException if the template does not supply
            // this key.
            string toolchainNameAlpha = replacementsDictionary["$fullyqualifiedtoolchainname$"];

            // Throws WizardCancelledException before any device dialog appears when no usable XC8
            // toolchain is configured, so no project is generated.
            validateToolchain(toolchainNameAlpha, dte.SuppressUI);

            DefaultToolChainBasePath(toolchainNameAlpha);

            // The selection page filters the devices it offers with this check, and each call
            // creates a new XC8DeviceSupport.
            State.SupportedDevicesPredicate = delegate (string device)
            {
                XC8DeviceSupport deviceSupport = new XC8DeviceSupport();
                return deviceSupport.isDeviceSupported(device);
            };

            if (!dte.SuppressUI)
            {
                var host = new AvrControlHost(State, _deviceSelectionPage);
                var wizardDialogResult = host.ShowModal();

                // ShowModal returns a nullable bool, so both false and null count as cancellation.
                if (wizardDialogResult != true)
                {
                    throw new WizardCancelledException("XC8 project wizard was cancelled by the user.");
                }

                deviceForProject = State.Device;
            }
            else
            {
                // With UI suppressed, the device must already be set through the automation
                // object's NewProjectDeviceName, or else null is passed on.
                deviceForProject = Automation.XC8ProjectAutomation.Instance.NewProjectDeviceName;
            }

            PerformCustomChangesToProjectFile(replacementsDictionary, deviceForProject);
        }

        public void RunFinished()
        {
            try
            {
                // The as-cast gives null for any project that is not an OAProjectEx, and then no
                // metric is sent.
                OAProjectEx projectEx = _project as OAProjectEx;
                if (projectEx != null)
                {
                    IMetricService _metricService = ATServiceProvider.GetService<SMetricService, IMetricService>();
                    MetricHelpers.SendMetricAsync(projectEx, _metricService);
                }

            }
            catch(Exception e)
            {
                // Any failure while sending the metric is only reported as information, so it
                // cannot affect the project that was created.
                ATServiceProvider.StatusService.ReportInformation(String.Format("Unable to log XC8 cretaion due to exception {0}",e.Message));
            }
        }

        private bool isToolchainSupported(ToolchainPackage selectedPackage)
        {
            bool isCurrentlySupported = false;
            XC8VersionProvider provider = new XC8VersionProvider(selectedPackage);
            Version currentVersion = provider.getXC8ToolchainVersion();
            // Version("2.20") has minor 20, so a toolchain at 2.3 (minor 3) is rejected while 2.32
            // is accepted.
            Version minSupportedVersion = new Version("2.20");

            //Project Minimum Support for xc8 toolchain is 2.20
            isCurrentlySupported = currentVersion >= minSupportedVersion;
            return isCurrentlySupported;
        }

        private void validateToolchain(string toolchainName, bool suppressUI)
        {
            bool isCurrentPackagSupported = false;
            FeedbackDialog feedbackDialog;

            ToolchainPackage toolchainDefaultPackage = GetDefaultPackage(toolchainName);
            var packages = _locator.GetPackages(toolchainName);
            // A missing default package, an empty base path or no located packages all mean no
            // compiler. The dialog is built in each case but shown only when UI is enabled, and
            // the wizard is cancelled either way.
            if (toolchainDefaultPackage == null || string.IsNullOrEmpty(toolchainDefaultPackage.BasePath) || packages.Count == 0)
            {
                feedbackDialog = new FeedbackDialog("XC8 compiler is not installed, please install the latest XC8 compiler", "Install XC8 Compiler");
                if (!suppressUI)
                {
                    feedbackDialog.ShowDialog();
                }
                throw new WizardCancelledException("XC8 project wizard was cancelled by the user as XC8 compiler is not installed");
            }
            else if (packages != null)
            {
                // This point is reached only with a default package that has a base path, so the
                // version check runs against that package.
                isCurrentPackagSupported = isToolchainSupported(toolchainDefaultPackage);
            }

            //check if the curent choice [global/local package is supporte]
            if (!isCurrentPackagSupported)
            {
                // toolchainDefaultPackage cannot be null here because the first branch throws
                // otherwise. The link text is an Options path, so FeedbackDialog posts a shell
                // command for it rather than opening a web page.
                feedbackDialog = new FeedbackDialog(string.Format("The default XC8 flavor( {0} ) configured is not supported, Please select XC8_2.20 and above from", toolchainDefaultPackage.Name),
                    "Tools -> Options -> Toolchain -> Flavour Configuration");
                if (!suppressUI)
                {
                    feedbackDialog.ShowDialog();
                }
                throw new WizardCancelledException("XC8 project wizard was cancelled by the user as XC8 compiler is not installed.");
            }
        }

        private void PerformCustomChangesToProjectFile(Dictionary<string, string> replacementsDictionary, string selectedDeviceName)
        {
            // The template substitutes these keys into the generated project file.
            replacementsDictionary["$selecteddevice$"] = selectedDeviceName;

            //Get the version of the xc8 Project Extension
            string xc8projectversion = "7.0";

            // Always written as the constant 7.0, whatever the device or toolchain.
            replacementsDictionary["$projectversion$"] = xc8projectversion;

        }

        public void OnWizardFinished()
        {
            return;
        }

        /// <summary>
        /// Always returns true, so a request to cancel is never refused.
        /// </summary>
        public bool TryCancelWizard()
        {
            return true;
        }


        #endregion


        #region IAvrWizard Members

        /// <summary>
        /// Replaces the whole State, along with any predicate set earlier; RunStarted attaches its
        /// predicate to whichever State is current when it runs.
        /// </summary>
        public void Initialize(AvrWizardState state)
        {
            State = state;
        }

        #endregion

        #region IVsWizardItemGenerator Members

        /// <summary>
        /// Every item in the template is added.
        /// </summary>
        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
            return;
        }
        #endregion
    }
}
