using ObvaFen;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// ASF configuration class available through automation.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class AutomationAsfConfiguration
    {
        /// <summary>
        /// Configuration name.
        /// </summary>
        public const string ConfigurationName = "Automation.AsfConfiguration";
        /// <summary>
        /// Created eagerly by the static initializer, so every automation caller shares this one
        /// object and sees values set by earlier callers until they are overwritten.
        /// </summary>
        private static AutomationAsfConfiguration Configuration = new AutomationAsfConfiguration();
        
        /// <summary>
        /// ASF Instance.
        /// </summary>
        public static AutomationAsfConfiguration Instance
        {
            // Returns the same shared object every time; settings persist between project
            // creations unless a caller clears them.
            get { return Configuration; }
        }

        /// <summary>
        /// Configuration in xml.
        /// </summary>
        public string FrameworkConfigXml { get; set; }

        /// <summary>
        /// Error msg if creating config fails.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Create ASF Example project as template
        /// </summary>
        public bool CreatExampleProjectTemplate { get; set; }

        /// <summary>
        /// Project Name.
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// Project directory.
        /// </summary>
        public string ProjectDirectory { get; set; }

        /// <summary>
        /// Solution Name.
        /// </summary>
        public string SolutionName { get; set; }

        /// <summary>
        /// Device name.
        /// </summary>
        public string DeviceName { get; set; }
        
        /// <summary>
        /// Add to existing solution or not.
        /// </summary>
        public bool AddToExistingSolution { get; set; }

        /// <summary>
        /// Example project template.
        /// </summary>
        public string ExampleProjectTemplateZipFileName { get; set; }
    } //class AutomationAsfConfiguration

    /// <summary>
    /// Automation interface for standalone use
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class AutomationATServiceProvider
    {
        /// <summary>
        /// Automation ATServiceProvider Name.
        /// </summary>
        public const string AutomationATServiceProviderName = "ATServiceProvider";
        /// <summary>
        /// Private so this type is never instantiated; it exists only to expose the service
        /// provider through COM automation.
        /// </summary>
        private AutomationATServiceProvider()
        {
        }

        /// <summary>
        /// Gets the ATServiceProvider instance.
        /// </summary>
        public static global::ObvaFen.Services.ATServiceProvider Instance
        {
            // Delegates on each access rather than caching, so callers always get whatever
            // ATServiceProvider.Instance() currently returns.
            get { return global::ObvaFen.Services.ATServiceProvider.Instance(); }
        }
    }

    /// <summary>
    /// AutomationUISwitch used for UI adjustments depending on automation use.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class AutomationUISwitch
    {
        /// <summary>
        /// Automation UI Switch name.
        /// </summary>
        public const string AutomationSwitchName = "AutomationSwitch";

        /// <summary>
        /// Enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Single process-wide switch; Enabled starts false until an automation client sets it.
        /// </summary>
        private static AutomationUISwitch automation = new AutomationUISwitch();
        private AutomationUISwitch()
        { }
        
        /// <summary>
        /// Gets a singleton instance
        /// </summary>
        public static AutomationUISwitch Instance
        {
            get
            {
                return automation;
            }
        }
    }

    /// <summary>
    /// Automation configuration class
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class AutomationConfiguration
    {
        /// <summary>
        /// AvrStudio 4 project path.
        /// </summary>
        public string AvrStudio4ProjectPath { get; set; }

        /// <summary>
        /// Avr Studio 5 path.
        /// </summary>
        public string AvrStudio5Path { get; set; }

        /// <summary>
        /// New project device name.
        /// </summary>
        public string NewProjectDeviceName { get; set; }

        /// <summary>
        /// Sets the tool to be sected on first debug to simulator.
        /// </summary>
        public void SetToolToBeSelectedOnFirstLaunchToSimulator()
        {
            // Replaces any earlier selection with a tool info whose only entry is ToolType set to
            // the simulator bundle; this is the only place in this class that sets
            // ToolSelectedOnFirstDebug.
            ToolSelectedOnFirstDebug = new ToolInstanceInfo(new Dictionary<string, object>{{"ToolType" ,global::ObvaFen.Services.Tool.ToolBundleName.Simulator}});
        }

        /// <summary>
        /// Tool selected on first debug
        /// </summary>
        public ToolInstanceInfo ToolSelectedOnFirstDebug { get; private set; }

        /// <summary>
        /// Selected ASF example project id.
        /// </summary>
        public string SelectedAsfExampleProjectId { get; set; }

        /// <summary>
        /// Selected ASF project template id.
        /// </summary>
        public string SelectedAsfProjectTemplateId { get; set; }

        /// <summary>
        /// Should an interactive status be sent to the UI.
        /// This allows the UI to determine which operation has currently been performed.
        /// </summary>
        public bool InteractiveStatusReportingEnabled { get; set; }
        
        /// <summary>
        /// An automation configuration
        /// </summary>
        public static AutomationConfiguration configuration = new AutomationConfiguration();
        /// <summary>
        /// The singleton instance of the automation configuration
        /// </summary>
        public static AutomationConfiguration Instance
        {
            // The backing field is public and writable, so a caller can swap the instance;
            // Instance then returns the replacement.
            get { return configuration; }
        }
    } //class AutomationConfiguration
}
