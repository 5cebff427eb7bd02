/*
 * Lets the user pick one device from a filterable grid and reports the choice to the host. Load
 * stores the allowed families, binds the Devices collection to the view source, fills the family
 * combo and attaches the input handlers; Reload empties the collection and then runs Load again.
 * Each refresh of the view runs CollectionViewSource_Filter, which combines the allowed families,
 * the chosen family, the search text, the optional supported-parts predicate and any custom
 * filters. Selecting a row raises DeviceSelectionChanged and fills the information panel, while
 * Enter or a double-click on a cell raises SelectionDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ObvaFen.Framework;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Tool;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Properties;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.UI;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.UI.Pages.DeviceSelection;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.DeviceSelection
{
  /// <summary>
  /// Interaction logic for DeviceSelectionControl.xaml
  /// </summary>
  public partial class DeviceSelectionControl : System.Windows.Controls.UserControl, IDisposable
  {
    #region Fields

    /// <summary>
    /// Both start at "All" so every allowed family passes the family check until the combo reports
    /// a selection.
    /// </summary>
    private string _selectedDeviceFamilyDisplayText = DeviceUIConstants.IncludeAll;
    private string _selectedDeviceFamilyName = DeviceUIConstants.IncludeAll;
    private string _selectedDeviceName = String.Empty;
    /// <summary>
    /// Kept trimmed and lower-case by OnDeviceSearchTextChanged, to match the lower-cased device
    /// names it is compared with.
    /// </summary>
    private string _searchText = String.Empty;

    /// <summary>
    /// Each predicate receives a device name and must return true for the device to stay visible;
    /// with no predicates the check passes.
    /// </summary>
    private List<Predicate<string>> customDeviceFilters = new List<Predicate<string>>();

    /// <summary>
    /// One collection for the control's lifetime; it is the view source's Source, so Clear and Load
    /// change the grid directly.
    /// </summary>
    private Devices devices = new Devices();
    /// <summary>
    /// The view filter reads this for every device, so it has to be set before the view evaluates
    /// any item.
    /// </summary>
    private IEnumerable<string> allowedDeviceFamilies;
    private const string ParametricProductUrl = "http://www.vendor.example/dyn/products/param_table.asp?family_id=607&OrderBy=part_no&Direction=ASC";
    private const string ProductSelectorUrl = "http://productselector.vendor.example";

    /// <summary>
    /// Raised with a null sender when the user confirms the highlighted device by Enter or
    /// double-click.
    /// </summary>
    public EventHandler<EventArgs> SelectionDone;

    /// <summary>
    /// Consulted only while the all-or-supported combo shows Supported Parts.
    /// </summary>
    private Predicate<string> supportedDevicesPredicate;
    #endregion Fields

    public void Load(IEnumerable<string> deviceFamilies)
    {
      // Assigned before binding because the filter that runs once the view exists reads
      // allowedDeviceFamilies.
      allowedDeviceFamilies = deviceFamilies;
      LoadAndDataBindDevices();
      InitializeComboBoxFilterDevices(deviceFamilies);
      // Handlers are detached before being attached, so repeated loads keep a single set.
      this.DevicesDataGrid.PreviewKeyDown -= this.DevicesDataGrid_PreviewKeyDown;
      this.DevicesDataGrid.MouseDoubleClick -= this.DevicesDataGrid_MouseDoubleClick;
      this.DeviceSearchTextbox.Search -= this.OnDeviceSearchTextChanged;
      this.DevicesDataGrid.PreviewKeyDown += this.DevicesDataGrid_PreviewKeyDown;
      this.DevicesDataGrid.MouseDoubleClick += this.DevicesDataGrid_MouseDoubleClick;
      this.DeviceSearchTextbox.Search += this.OnDeviceSearchTextChanged;
    }

    /// <summary>
    /// Reloads the page with the specified device families.
    /// </summary>
    /// <param name="deviceFamilies">Device families allowed on this page.</param>
    public void Reload(IEnumerable<string> deviceFamilies)
    {
      // Load appends every summary the service returns, so without this Clear a reload would list
      // each device twice.
      if (devices.Count() > 0)
      {
        devices.Clear();
      }
      // Load the page again with the specified device families
      Load(deviceFamilies);
    }

    public void EnableSupportedDevicesFiltering(Predicate<string> supportedDevicesPredicate)
    {
      // Items are rebuilt so repeated calls do not duplicate them, and selecting index 0 makes
      // Supported Parts the default choice.
      this.AllOrSuportedDevicePanel.Visibility = Visibility.Visible;
      this.supportedDevicesPredicate = supportedDevicesPredicate;
      if (this.ComboAllOrSupportedDevice.Items.Count > 0)
      {
        this.ComboAllOrSupportedDevice.Items.Clear();
      }
      this.ComboAllOrSupportedDevice.Items.Add(DeviceUIConstants.DisplaySupportedDevices);
      this.ComboAllOrSupportedDevice.Items.Add(DeviceUIConstants.DisplayAllDevices);
      this.ComboAllOrSupportedDevice.SelectedItem = this.ComboAllOrSupportedDevice.Items[0];
    }

    private void DevicesDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // A double-click confirms only when it lands on cell text, not on a header or empty space.
      if (this.SelectionDone != null && DevicesDataGrid_ValidClickRegion(e))
      {
        this.SelectionDone(null, new EventArgs());
        e.Handled = true;
      }
    }

    private bool DevicesDataGrid_ValidClickRegion(RoutedEventArgs e)
    {
      // Only a TextBlock source counts, and one whose text equals a column header is rejected; a
      // cell whose text equals a header text is therefore rejected too.
      var source = e.OriginalSource as TextBlock;
      if (source == null)
        return false;
      foreach (var column in DevicesDataGrid.Columns)
        if (source.Text == column.Header.ToString())
          return false;
      return true;
    }

    private void DevicesDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      var key = e.Key;
      switch (key)
      {
        // Enter confirms only when a SelectionDone handler exists; marking the key handled keeps
        // the grid from processing it itself.
        case Key.Return:
          if (this.SelectionDone != null)
          {
            this.SelectionDone(null, new EventArgs());
            e.Handled = true;
          }
          break;
        default:
          break;
      }
    }

    public void SetFocusToSearchTextBox()
    {
      this.DeviceSearchTextbox.Focus();
      // Clearing the flag stops the next mouse entry over the grid from moving focus away from the
      // search box.
      this._focusToFirstItem = false;
    }

    #region Properties
    /// <summary>
    /// Get/Sets the selected device.
    /// </summary>
    public string SelectedDeviceName
    {
      get { return _selectedDeviceName; }
      set
      {
        // Stored even when no device matches; highlighting is then skipped.
        _selectedDeviceName = value;

        this.HighlightSelectionInDataGrid(value);
      }
    }

    private void HighlightSelectionInDataGrid(string value)
    {
      // The lookup ignores case; an unknown name leaves both the combo and the grid unchanged.
      var device = devices.GetDevice(value);
      if (device == null)
      {
        return;
      }

      string deviceSeries = device.Family;
      // The family combo is switched to the device's own family before the grid selection is set.
      this.ComboFilterDevices.SelectedItem = deviceSeries;

      this.DevicesDataGrid.SelectedItem = device;
    }

    /// <summary>
    /// Initializes the device filter combo box
    /// </summary>
    /// <param name="deviceFamilies">Device families allowed on this page.</param>
    private void InitializeComboBoxFilterDevices(IEnumerable<string> deviceFamilies)
    {
      // Rebuilt on every Load so reloads do not accumulate entries.
      if (ComboFilterDevices.Items.Count > 0)
      {
        ComboFilterDevices.Items.Clear();
      }
      // Populate the content and the default selection for the Filter combo
      if (deviceFamilies.ToList().Count > 1)
      {
        // "All" is offered only for two or more families, and names are sorted case-insensitively;
        // {"b","a"} gives All, a, b with All selected, {"a"} gives only a, selected, and no
        // families leaves nothing selected.
        this.ComboFilterDevices.Items.Add(DeviceUIConstants.IncludeAll);
      }
      deviceFamilies.OrderBy(s => s, StringComparer.CurrentCultureIgnoreCase).ToList().ForEach(deviceFamilyName => this.ComboFilterDevices.Items.Add(deviceFamilyName));
      if (this.ComboFilterDevices.Items.Count > 0)
      {
        this.ComboFilterDevices.SelectedIndex = 0;
      }
    }

    private void LoadAndDataBindDevices()
    {
      try
      {
        // prepare data binding for devices
        var devicesCollectionViewSource = (CollectionViewSource)Resources["devicesCollectionViewSource"];
        // Source is bound before Load so the view picks up each device through the collection's
        // change notifications.
        devicesCollectionViewSource.Source = devices;

        // load data from device service
        devices.Load();
      }
      catch (Exception e)
      {
        // A failure, including a missing device service, is reported to the status service as an
        // error instead of propagating, leaving the grid with whatever was loaded.
        global::ObvaFen.Services.ATServiceProvider.StatusService.ReportStatus(new global::ObvaFen.Services.Status(0x9C40, global::ObvaFen.Services.StatusSeverity.Error, e.Message, e.InnerException));
      }
    }

    /// <summary>
    /// Determines whether any device is available.
    /// </summary>
    /// <returns>
    /// 	<c>true</c> if any device is available; otherwise, <c>false</c>.
    /// </returns>
    internal bool IsAnyDeviceAvailable()
    {
      // Counts the whole collection, regardless of the current filters.
      return devices.Any();
    }

    private void DevicesDataGridSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      try
      {
        if (e.AddedItems.Count > 0)
        {
          // Only the first newly selected row is used; items that are not device summaries are
          // ignored.
          var device = e.AddedItems[0] as IDeviceSummary;
          if (device != null)
          {
            string deviceName = device.Name;
            // Listeners hear of the new device before the information panel loads; an exception in
            // either is reported as an error status.
            FireDeviceSelectionChanged(deviceName);
            LoadDeviceInformation(device);
          }
        }
      }
      catch (Exception ex)
      {
        global::ObvaFen.Services.ATServiceProvider.StatusService.ReportStatus(new global::ObvaFen.Services.Status(0x9C40, global::ObvaFen.Services.StatusSeverity.Error, ex.Message, ex.InnerException));
      }
    }

    #endregion

    public event DeviceSelectionChangedEventHandler DeviceSelectionChanged;

    private void FireDeviceSelectionChanged(string deviceName)
    {
      if (this.DeviceSelectionChanged != null)
      {
        // Notify the parent that the device selection changed
        this.DeviceSelectionChanged(this, new DeviceSelectionChangedEventArgs(deviceName));
      }
    }

    /// <summary>
    /// Event handler for ComboBox 'ComboFilterDevices' SelectionChanged.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    private void ComboFilterDeviceFamilySelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      var addedItems = e.AddedItems;
      if (addedItems.Count > 0)
      {
        // Update filter
        string selectedDeviceFamilyDisplayName = addedItems[0] as string;
        this._selectedDeviceFamilyDisplayText = selectedDeviceFamilyDisplayName;
        // The combo holds display text; the converted family name is what
        // IsSelectedDeviceInSelectedFamily compares against.
        this._selectedDeviceFamilyName = Teltarex.AVRStudio.Internal.Device.DeviceFamilyDisplayNameConverter.DisplayNameToDeviceFamilyName(this._selectedDeviceFamilyDisplayText);

        // Refresh grid
        this.RefreshGrid();

        // Arms a one-time move of focus to the selected or first row the next time the mouse
        // enters the grid.
        this._focusToFirstItem = true;
      }
    }

    private void RefreshGrid()
    {
      var devicesCollectionViewSource = (CollectionViewSource)Resources["devicesCollectionViewSource"];
      // The view stays null until the source has been given a Source; Refresh reruns the filter
      // over every device.
      if (devicesCollectionViewSource.View != null)
      {
        devicesCollectionViewSource.View.Refresh();
      }
    }

    private void ComboAllOrSupportedDevice_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      // Refresh grid
      this.RefreshGrid();
    }

    /// <summary>
    /// Collection View Source Filter.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
    {
      var device = (IDeviceSummary)e.Item;
      // A device is shown only when all five checks pass; evaluation stops at the first false one.
      e.Accepted = IsSelectedDeviceInAllowedFamilies(device) &&
        IsSelectedDeviceInSelectedFamily(device) &&
        DeviceNameMatchesSearchExpression(device) &&
        CanShowDevice(device) &&
        customDeviceFilters.All(filter => filter(device.Name));
    }

    private bool CanShowDevice(IDeviceSummary device)
    {
      bool showDevice = true;

      // With the combo missing or nothing selected, as before EnableSupportedDevicesFiltering is
      // called, every device passes.
      if (this.ComboAllOrSupportedDevice != null && this.ComboAllOrSupportedDevice.SelectedItem != null)
      {
        if (this.ComboAllOrSupportedDevice.SelectedItem.ToString() == DeviceUIConstants.DisplaySupportedDevices)
        {
          showDevice = this.supportedDevicesPredicate(device.Name);
        }
      }

      return showDevice;
    }

    private bool IsSelectedDeviceInAllowedFamilies(IDeviceSummary device)
    {
      return allowedDeviceFamilies.Contains(device.Family);
    }

    /// <summary>
    /// Substring match: a selected family "mega" also accepts a device whose family is "xmega".
    /// </summary>
    private bool IsSelectedDeviceInSelectedFamily(IDeviceSummary device)
    {
      // If is All selected always show, if not filter.
      return this._selectedDeviceFamilyName == DeviceUIConstants.IncludeAll || device.Family.Contains(this._selectedDeviceFamilyName);
    }

    private bool DeviceNameMatchesSearchExpression(IDeviceSummary device)
    {
      // The search text is already lower-case, so this is a case-insensitive substring match;
      // "328" accepts any name containing 328.
      return device.Name.ToLowerInvariant().Contains(this._searchText);
    }

    private void LoadDeviceInformation(IDeviceSummary device)
    {
      var deviceInfo = new DeviceInfo(device);
      deviceInfoControl.LoadDeviceInformation(deviceInfo);
    }

    private void HyperlinkRequestNavigateParametricProductTable(object sender, RequestNavigateEventArgs e)
    {
      Navigate(ParametricProductUrl);
    }

    private void HyperlinkRequestNavigateProductSelector(object sender, RequestNavigateEventArgs e)
    {
      Navigate(ProductSelectorUrl);
    }

    private static void Navigate(string navigationUrl)
    {
      try
      {
        // Process.Start hands the address to the shell, which opens the system's default handler;
        // a failure is shown in a message box instead of propagating.
        System.Diagnostics.Process.Start(navigationUrl);
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message);
      }
    }

    /// <summary>
    /// Fired when help is requested for the control.
    /// </summary>
    /// <param name="sender">The object source of the event.</param>
    /// <param name="e">The event data.</param>
    private void onHelpRequest(object sender, CanExecuteRoutedEventArgs e)
    {
      // Show Device Selection help
      global::ObvaFen.Utilities.Shell.ShellServices.Help().DisplayTopicFromF1Keyword("vs.newproject.DeviceSelect");
    }

    private void OnDeviceSearchTextChanged(object sender, RoutedEventArgs e)
    {
      // Normalized once here so the filter need not trim or lower-case it for every device.
      this._searchText = this.DeviceSearchTextbox.Text.Trim().ToLowerInvariant();
      this.RefreshGrid();
    }

    private bool _focusToFirstItem = false;

    private void DevicesDataGridMouseEnter(object sender, MouseEventArgs e)
    {
      // The flag is cleared before any early exit, so the focus move runs at most once per arming.
      if (!_focusToFirstItem)
        return;
      _focusToFirstItem = false;

      if (DevicesDataGrid == null || DevicesDataGrid.Items.Count <= 0)
        return;

      if (DevicesDataGrid.SelectedItem != null)
      {
        object selectedItem = DevicesDataGrid.SelectedItem;
        // Scrolling first creates the row so ContainerFromItem can return it before focus moves
        // into it.
        DevicesDataGrid.ScrollIntoView(selectedItem);

        ((DataGridRow)DevicesDataGrid.ItemContainerGenerator
          .ContainerFromItem(selectedItem))
          .MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
      }
      else
      {
        // With no selection, focus goes to the first row of the filtered view.
        DevicesDataGrid.ScrollIntoView(DevicesDataGrid.Items[0]);

        ((DataGridRow)DevicesDataGrid.ItemContainerGenerator
          .ContainerFromItem(DevicesDataGrid.Items[0]))
          .MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
      }
    }

    #region IDisposable implementation

    private bool _isDisposed = false;

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      // Calls after the first do nothing.
      if (this._isDisposed)
      {
        return;
      }

      if (disposing)
      {
        // Detaches the search handler that Load attached.
        this.DeviceSearchTextbox.Search -= this.OnDeviceSearchTextChanged;
      }

      this._isDisposed = true;
    }

    #endregion IDisposable implementation

  }

  /// <summary>
  /// Carries a search expression in an EventArgs; the private setter fixes it at construction.
  /// </summary>
  public class DeviceSearchExpressionChangedEventArgs : EventArgs
  {
    public DeviceSearchExpressionChangedEventArgs(string searchExpression)
    {
      SearchExpression = searchExpression;
    }

    public string SearchExpression { get; private set; }
  }
}
