/*
 * Runs the new-project wizard for AVR GCC projects inside Visual Studio's template engine.
 * RunStarted builds a fresh AvrWizardState. When the shell shows UI, it opens the device selection
 * page in a modal host window; when UI is suppressed, it takes the device from the automation
 * configuration. It then lets ProjectFileCustomizer rewrite the template replacements for the
 * chosen device. Any failure or cancellation reports a status, tries to remove the destination
 * directory and surfaces as WizardCancelledException. ProjectFinishedGenerating keeps the created
 * project so RunFinished can send usage metrics for it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Teltarex.AVRStudio.Branding.UsageExperiencePackage;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Utilities;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Teltarex.VsIde.AvrStudio.Project.Management.ProjectBaseEx;
using Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.AvrStudio.Utils.Windows;
using EnvDTE;
using Microsoft.VisualStudio.TemplateWizard;
using System.IO;
using System.Linq;
using IServiceProvider = System.IServiceProvider;
using Platforms = ObvaFen.Extensibility.Toolchain.Platforms;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.Wizard
{
  /// <summary>
  ///   Wizard implementation for New Project Creation of AVR GCC projects.
  /// </summary>
  public sealed class GccProjectWizard : IAvrWizard<AvrWizardState>, IWizard
  {
    /// <summary>
    /// Created anew in each RunStarted. Before that, Pages returns a list holding a single null
    /// entry.
    /// </summary>
    private DeviceSelectionWizardPage _deviceSelectionPage;

    private ProjectItem _projectItem;
    /// <summary>
    /// Set in ProjectFinishedGenerating and read in RunFinished; while it is null, no metric is
    /// sent.
    /// </summary>
    private EnvDTE.Project _project;

    /// <summary>
    /// Initialised with an empty delegate, so raising the event never needs a null check.
    /// </summary>
    public event WizardStateChangedEventHandler<AvrWizardState> WizardUserStateChanged = delegate { };
    
    /// <summary>
    ///   Constructor for the <see cref="GccProjectWizard" />.
    /// </summary>
    public GccProjectWizard()
    {



    }

    /// <summary>
    /// Replaces State with a new object that allows all device families, has no device and uses the
    /// default platform. Nothing from a previous run or from Initialize carries over.
    /// </summary>
    private void IntializeState()
    {
      State = new AvrWizardState()
      {
        AllowedFamilies = DeviceFamily.AllFamilies,
        Device  = string.Empty,
        Platform = default(Platforms)
      };
    }

    /// <summary>
    ///   Gets the wizard title.
    /// </summary>
    public string Title
    {
      get { return Resources.GCCWizardTitle; }
    }

    public void OnWizardFinished()
    {

    }

    public bool TryCancelWizard()
    {
      return true;
    }

    /// <summary>
    ///   Handles the wizard when it is time to run.
    /// </summary>
    /// <param name="automationObject"> The automation object. </param>
    /// <param name="replacementsDictionary"> The replacements dictionary. </param>
    /// <param name="runKind"> The run kind. </param>
    /// <param name="customParams"> The custom params. </param>
    public void RunStarted(
      object automationObject,
      Dictionary<string, string> replacementsDictionary,
      WizardRunKind runKind,
      object[] customParams)
    {
      // Set only on the automation path, so the general error handler can pick non-interactive
      // reporting there.
      var userInterfaceContext = false;
      try
      {
        IntializeState();
        _deviceSelectionPage = new DeviceSelectionWizardPage();

        var isSuppressUI = ShellServices.DTE().SuppressUI;

        if(!isSuppressUI)
        {
            // Runs before the host window is built, so the page opens with the preselected device
            // and the series filter.
            UpdateDeviceSeriesAndDeviceFamiliesIfRequired(replacementsDictionary);

            using (var pressureReliever = new MemoryPressureReliever())
            {
              var deviceSelectionWindow = new AvrControlHost(State, _deviceSelectionPage);
              deviceSelectionWindow.SetDteMainWindowAsOwner();

              // ShowModal returns a nullable bool; only an explicit true continues, and false or
              // null is treated as a cancel.
              var result = deviceSelectionWindow.ShowModal();

              if(!result.HasValue || !(result.Value))
              {
                throw new WizardCancelledException("AVR GCC project wizard was cancelled by the user.");
              }
            }
        }
        else
        {
          userInterfaceContext = true;
          // Custom actions
          AutomationTasks();
        }
        // Apply any custom customizations that are necessary to the project before creation of the project. If there
        // is any issue in the customization the project wizard is cancelled and no project will be created.
        ProjectFileCustomizer.PerformCustomChangesToProjectFile(ref replacementsDictionary, State.Device, false);
      }
      catch (WizardCancelledException exception)
      {           
        // A user cancel is reported with Information severity rather than as an error.
        ATServiceProvider.StatusService.ReportStatus(new Status(13000,
          StatusSeverity.Information, exception.Message));

        // DeleteProjectFile removes only an empty directory, so a destination that already holds
        // files is left in place.
        DeleteProjectFile(replacementsDictionary["$destinationdirectory$"]);
        
        // A bare throw rethrows the original cancellation with its stack trace.
        throw;         
      }
      catch (Exception exception)
      {         
        var statusMessage =
          string.Format(
            "An error occurred in the AVRGCC Project Wizard. The wizard execution will be cancelled. {0}",
            exception.Message);

        var invalidConfigStatus = new Status
          (13000, StatusSeverity.Error, statusMessage, exception.InnerException)
          {
            InteractiveMessageTitle = Title
          };         

        // Non-interactive reporting is used only in automation mode with interactive reporting
        // disabled. Every UI run, and automation with it enabled, reports interactively.
        if (userInterfaceContext && !AutomationConfiguration.Instance.InteractiveStatusReportingEnabled)
        {          
          ATServiceProvider.StatusService.ReportStatus(invalidConfigStatus);
        }
        else
        {          
          ATServiceProvider.StatusService.ReportStatusInteractive(invalidConfigStatus);
        }

        DeleteProjectFile(replacementsDictionary["$destinationdirectory$"]);

        // Every other failure becomes a WizardCancelledException carrying the status text, which
        // makes the template engine abandon project creation.
        throw new WizardCancelledException(statusMessage);
      }
    }

    private void AutomationTasks()
    {
      State.Device = AutomationConfiguration.Instance.NewProjectDeviceName;
    }

    private void UpdateDeviceSeriesAndDeviceFamiliesIfRequired(IDictionary<string, string> replacementsDictionary)
    {
        // Returns without changes when the $deviceseries$ key is missing or its value is empty.
        if (!replacementsDictionary.ContainsKey("$deviceseries$")
            || replacementsDictionary["$deviceseries$"] == string.Empty)
        {
            return;
        }

        var deviceseries = replacementsDictionary["$deviceseries$"];
        if (!string.IsNullOrEmpty(deviceseries))
        {
            // Get the service to load information about the respective device.
            var asfService = ATServiceProvider.AsfService;
            // A series of "none", in any letter case, or a missing ASF service leaves the state as
            // initialised.
            if (asfService != null && !string.IsNullOrEmpty(deviceseries) && !deviceseries.Equals("none", StringComparison.CurrentCultureIgnoreCase))
            {
                var deviceWithinTheSeries = asfService
                    .GetDevicesInSeries(null, deviceseries);
                // Takes the first device name that has no hyphen and sets its platform. If every
                // name has a hyphen, State is left unchanged.
                foreach (var device in deviceWithinTheSeries)
                {
                    if (!device.Contains("-"))
                    {
                        State.Device = device;
                        State.Platform = GetDeviceType(State.Device);
                        // The predicate lower-cases each candidate before Contains, so a candidate
                        // matches only series entries stored in lower case.
                        State.SupportedDevicesPredicate = candidate => deviceWithinTheSeries.Contains(candidate.ToLowerInvariant());
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks the device family in this order: 8-bit AVR, then 32-bit AVR, then ARM. An empty name
    /// throws ArgumentException and an unmatched family throws InvalidOperationException;
    /// RunStarted turns both into a cancelled wizard.
    /// </summary>
    private Platforms GetDeviceType(string device)
    {
      if (string.IsNullOrEmpty(device))
      {
        throw new ArgumentException("device");
      } // fi

      var deviceFamily = DeviceFamily.GetDeviceFamily(device);

      if (DeviceFamily.Is8BitAVRDeviceFamily(deviceFamily))
      {
        return Platforms.AVR8;
      } // fi

      if (DeviceFamily.Is32BitAVRDeviceFamily(deviceFamily))
      {
        return Platforms.AVR32;
      } // fi

      if (DeviceFamily.Is32BitARMDeviceFamily(deviceFamily))
      {
        return Platforms.ARM;
      } // fi

      throw new InvalidOperationException(
        "The operation is not valid for the specified device. Unable to resolve Device Type from device name");
    }

    public void ProjectItemFinishedGenerating(ProjectItem projectItem)
    {

    }

    /// <summary>
    ///   Gets a value indicating whether the GCC project code file should be added.
    /// </summary>
    /// <param name="filePath"> The file path. </param>
    /// <returns> Returns true for every file. </returns>
    public bool ShouldAddProjectItem(string filePath)
    {
      return true;
    }

    public void BeforeOpeningFile(ProjectItem projectItem)
    {
      _projectItem = projectItem;
    }

    /// <summary>
    ///   Handles the wizard when it is finished running.
    /// </summary>
    public void RunFinished()
    {
      // Only a project that is an OAProjectEx triggers a metric.
      var project = _project as OAProjectEx;
      if(project != null)
      {
        IMetricService metricService = ATServiceProvider.GetService<SMetricService, IMetricService>();
        MetricHelpers.SendMetricAsync(project, metricService);
      }
    }

    private void DeleteProjectFile(string dir)
    {
      try
      {
        // Delete without recursion removes only an empty directory. For example, after
        // ...\Blink\Blink is removed, its parent ...\Blink is also removed when it has no other
        // subdirectories. Every exception, such as a non-empty or missing directory, is swallowed.
        var directory = new DirectoryInfo(dir);
        directory.Delete();

        var parent = directory.Parent;
        if ((parent.Name == directory.Name) && (!parent.GetDirectories().Any()))
        {
          parent.Delete();
        }
      }
      catch(Exception)
      {

      }
    }

    #region IAvrWizard<AvrWizardState> Members

    public void Initialize(AvrWizardState state)
    {
      // RunStarted overwrites this through IntializeState, so a state passed here does not survive
      // into a template run.
      State = state;
    }

    public AvrWizardState State { get; set; }

    IList<IAvrWizardPage<AvrWizardState>> IAvrWizard<AvrWizardState>.Pages
    {
      // Builds a new one-page list on each read, so changes to the returned list are not kept.
      get { return new List<IAvrWizardPage<AvrWizardState>>(new IAvrWizardPage<AvrWizardState>[] { (_deviceSelectionPage)}); }
    }

    public void ProjectFinishedGenerating(EnvDTE.Project project)
    {
      // Kept for RunFinished, which the template engine calls after this method.
      _project = project;
    }
    #endregion
  }
}
