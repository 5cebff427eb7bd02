using ObvaFen.Framework;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.UI;
using System;
using System.Windows.Forms;
using EnvDTE;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards
{
  /// <summary>
  /// Event handler for device selection changed in the combo box.
  /// </summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="args">The event data.</param>
  public delegate void DeviceSelectionChangedEventHandler(object sender, DeviceSelectionChangedEventArgs args);

  /// <summary>
  /// Device Type enumeration
  /// </summary>
  public enum DeviceTypes
  {
    /// <summary>
    /// The TextValue strings are the shared constants, so the enum text matches the filter combo's
    /// "All" entry.
    /// </summary>
    [TextValue(DeviceUIConstants.IncludeAll)]
    All,

    [TextValue(DeviceUIConstants.Include8Bit)]
    EightBit,

    [TextValue(DeviceUIConstants.Include32Bit)]
    ThirtyTwoBit,

    [TextValue("ARM")]
    ARM,

    [TextValue("None")]
    None
  }

  /// <summary>
  /// Contains constants used by the Device Selection control
  /// </summary>
  public struct DeviceUIConstants
  {
    /// <summary>
    /// Used both as a combo entry and as the family-name sentinel meaning no family filter; a real
    /// family with this name could not be filtered on its own.
    /// </summary>
    public const string IncludeAll = "All";
    public const string Include8Bit = "8-bit";
    public const string Include32Bit = "32-bit";
    public const string DeviceTag = "Device";
    public const string FlashTag = "Flash";
    public const string IODeviceTag = "IO Devices";
    /// <summary>
    /// CanShowDevice compares the selected combo item against these strings, so they must be the
    /// same as the text added to the combo box.
    /// </summary>
    public const string DisplayAllDevices = "All Parts";
    public const string DisplaySupportedDevices = "Supported Parts";
  }

  public interface IAvrProjectWizardForm<T>
  {
    string Title { get; set; }
    void CloseForm(DialogResult result);
    IAvrWizard<T> Wizard { get; set; }
  }

  public interface IAvrWizardPage<T>
  {
    T State
    {
      get;
      set;
    }

    Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Extensions.WizardPageCustomizer WizardPageCustomizer
    {
      get;
      set;
    }

    /// <summary>
    /// Occurs when [wizard finish allowed status changed].
    /// </summary>
    event EventHandler<WizardFinishAllowedStatusChangedEventArgs> WizardFinishAllowedStatusChanged;

    /// <summary>
    /// Occurs when [wizard next allowed status changed].
    /// </summary>
    event EventHandler<WizardNextAllowedStatusChangedEventArgs> WizardNextAllowedStatusChanged;

    /// <summary>
    /// Occurs when [wizard previous allowed status changed].
    /// </summary>
    event EventHandler<WizardPreviousAllowedStatusChangedEventArgs> WizardPreviousAllowedStatusChanged;

    /// <summary>
    /// Occurs when [wizard page backgroup operation status changed].
    /// </summary>
    event WizardPageBackgroundOperationStatusChangedEventHandler WizardPageBackgroupOperationStatusChanged;

    /// <summary>
    /// Occurs when [wizard naviaget page].
    /// </summary>
    event EventHandler<WizardPageNavigationEventArgs> WizardNavigatePage; 

    /// <summary>
    /// Receives the shared wizard state of type T that the pages read and update.
    /// </summary>
    void Initialize(T state);

    /// <summary>
    /// Gets the wizard page customizer.
    /// </summary>
    /// <returns>A <see cref="Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Extensions.WizardPageCustomizer"/> object instance.</returns>
    Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Extensions.WizardPageCustomizer GetWizardPageCustomizer();

    /// <summary>
    /// Activated when a page loads the first time, do not reload in subsequent calls.
    /// </summary>
    void LoadPage();

    /// <summary>
    /// Activated when a page loads on each call.
    /// </summary>
    void RefreshPage();
    
    /// <summary>
    /// Activated when a page exits to go to another page
    /// </summary>
    /// <param name="reason">If the page exit fails this parameter returns the reason.</param>
    /// <returns>Returns if the page exit succeeded.</returns>
    bool TryLeavePage(out string reason);

    /// <summary>
    /// Sets focus to default control in the page
    /// </summary>
    void SetFocusToDefaultControl();
  }
}
