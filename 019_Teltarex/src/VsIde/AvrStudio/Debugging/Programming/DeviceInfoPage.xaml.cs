/*
 * Fills a programming-dialog page with facts about the selected device: the devices that share the
 * read signatures, each signature value, an optional debug access level, SIB entries and a
 * datasheet table with one column per variant. Loading the page takes the owning dialog from Tag
 * and starts an asynchronous refresh, and unloading cancels it through the shared cancellation
 * source. The refresh runs device lookups on the thread pool and fills the tables after each await
 * returns. When no signature has been read, only a read panel is shown, and its button hands the
 * read to the dialog. A copy button turns the three tables into clipboard text.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
	using Teltarex.Programming;
	using global::ObvaFen.Services;
	using global::ObvaFen.Services.Device;
	using global::ObvaFen.Services.Tool;
	using Teltarex.VsIde.AvrStudio.Services.TargetService;
	using Microsoft.VisualStudio.PlatformUI;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Navigation;

	/// <summary>
	/// Interaction logic for DeviceInfoPage.xaml
	/// </summary>
	public partial class DeviceInfoPage : System.Windows.Controls.Page
	{
		/// <summary>
		/// Owning dialog, taken from Tag on each load; when Tag is not a ProgrammingDialog it stays
		/// null and no refresh starts.
		/// </summary>
		private ProgrammingDialog mainWnd;

		private Task runningTask;

		/// <summary>
		/// Created anew on every load and cancelled on unload; the refresh disposes it when it
		/// notices cancellation.
		/// </summary>
		private CancellationTokenSource cancellationSource;

		public DeviceInfoPage()
		{
			this.InitializeComponent();
		}

		private void Page_Unloaded(object sender, RoutedEventArgs e)
		{
			// Cancelling makes the refresh stop at its next token check, so it writes nothing more
			// into the tables.
			this.cancellationSource?.Cancel();
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			this.cancellationSource = new CancellationTokenSource();
			this.mainWnd = this.Tag as ProgrammingDialog;
			if (this.mainWnd != null)
			{
				try
				{
					// An async method runs synchronously up to its first await, so this catch sees
					// only exceptions thrown before the first lookup; later failures end up in the
					// returned task.
					this.runningTask = this.UpdateProperties(this.cancellationSource.Token);
				}
				catch (Exception)
				{
					this.cancellationSource.Dispose();
					return;
				}
			}
		}

		/// <summary>
		/// Order matters: check the signature, clear the tables, show progress, look up the device
		/// and its books, size the datasheet columns, then fill the rows; the progress bar is
		/// collapsed only after every row is built.
		/// </summary>
		public async Task UpdateProperties(CancellationToken token)
		{
			if (this.mainWnd == null)
			{
				return;
			}
			string signature = this.mainWnd.GetSignature();
			// With no signature, the read panel replaces the info panel and the tables are left
			// untouched.
			if (EnableReadButtonWhenSignatureIsMissing(signature))
			{
				return;
			}
			this.DeviceInfoTable.RowGroups.Clear();
			this.DatasheetInfoTable.RowGroups.Clear();
			this.ProgressBarPanel.Visibility = Visibility.Visible;
			ProgrammingData programmingData = new ProgrammingData();
			ProgrammingLogic logic = this.mainWnd.GetProgrammingLogic();
			IDevice selectedDevice;
			try
			{
				// The token only stops a task that has not started yet; a lookup already running
				// completes, so the explicit check after each await catches a cancel that arrived
				// during it.
				selectedDevice = await Task.Run(() => programmingData.deviceService.GetDeviceFromName(this.mainWnd.GetCurrentDevice()), token);
				token.ThrowIfCancellationRequested();
				IEnumerable<IDeviceBook> deviceBooks = await Task.Run(() => this.GetDeviceBooks(selectedDevice.Name), token);
				token.ThrowIfCancellationRequested();
				this.deviceWebInfoListBox.DataContext = deviceBooks;
			}
			catch (OperationCanceledException)
			{
				this.cancellationSource.Dispose();
				return;
			}
			DeviceSignatures signatures = this.mainWnd.CurrentDeviceSignatures;
			// The datasheet table has one label column plus one per variant, e.g. 3 variants give
			// 4 columns; a device with no variants still gets one value column, which shows its
			// name.
			int variants = selectedDevice.Variants.Count;
			if (variants < 1)
			{
				variants = 1;
			}
			TableHelpers.AddColumns(this.DatasheetInfoTable, variants + 1);
			try
			{
				IEnumerable<IDevice> siblings = await Task.Run(() => programmingData.deviceService.GetDevices(signatures), token);
				token.ThrowIfCancellationRequested();
				// The signature lookup may match devices of other architectures, so only those
				// sharing the selected device's architecture are named, comma-joined, with a
				// plural label when more than one remains.
				siblings = from device in siblings
				where device.Architecture == selectedDevice.Architecture
				select device;
				if (siblings.Any<IDevice>())
				{
					TableRow tableRow = TableHelpers.AddRow(this.DeviceInfoTable, false);
					TableHelpers.AddText(tableRow, (siblings.Count<IDevice>() == 1) ? "Device name" : "Device names", 1, TextAlignment.Left);
					List<string> names = ((from device in siblings
					select device.Name)).ToList<string>();
					TableHelpers.AddText(tableRow, string.Join(", ", names), 1, TextAlignment.Left);
				}
				// One row for each signature type held in the signatures, with its display name
				// and formatted value.
				foreach (KeyValuePair<DeviceSignatures.SignatureTypes, uint> pair in signatures)
				{
					TableRow tableRow2 = TableHelpers.AddRow(this.DeviceInfoTable, false);
					TableHelpers.AddText(tableRow2, DeviceSignatures.GetDisplayName(pair.Key), 1, TextAlignment.Left);
					TableHelpers.AddText(tableRow2, signatures.FormatSignature(pair.Key), 1, TextAlignment.Left);
				}
				// The debug access level row appears only for "SAML11" series devices whose target
				// context reports a "DAL" property.
				if (selectedDevice.Series.StartsWith("SAML11"))
				{
					Dictionary<string, object> properties = ((Target)logic.ProgTarget).DeviceContext.GetProperties();
					if (properties.ContainsKey("DAL"))
					{
						TableRow tableRow3 = TableHelpers.AddRow(this.DeviceInfoTable, false);
						TableHelpers.AddText(tableRow3, "Debug access level", 1, TextAlignment.Left);
						TableHelpers.AddText(tableRow3, properties["DAL"].ToString(), 1, TextAlignment.Left);
					}
				}
				// The "SIB" key is matched case-insensitively, and its value is used only when it
				// is a non-empty string-keyed dictionary; the SIB table is cleared either way, so
				// a device without one shows none.
				Dictionary<string, object> sibproperty = (from p in ((Target)logic.ProgTarget).DeviceContext.GetProperties()
				where p.Key.Equals("SIB", StringComparison.InvariantCultureIgnoreCase)
				select p.Value as Dictionary<string, object>).FirstOrDefault<Dictionary<string, object>>();
				this.SibInfoTable.RowGroups.Clear();
				if (sibproperty != null && sibproperty.Any<KeyValuePair<string, object>>())
				{
					this.AddSibInformation(sibproperty);
				}
				// The header row has an empty corner cell, then one order code per variant, or the
				// device name when there are no variants, to fit the column count computed above.
				TableRow tableRow4 = TableHelpers.AddRow(this.DatasheetInfoTable, true);
				TableHelpers.AddText(tableRow4, string.Empty, 1, TextAlignment.Center);
				if (!selectedDevice.Variants.Any<IVariant>())
				{
					TableHelpers.AddText(tableRow4, selectedDevice.Name, 1, TextAlignment.Center);
				}
				else
				{
					foreach (IVariant variant in selectedDevice.Variants)
					{
						TableHelpers.AddText(tableRow4, variant.OrderCode, 1, TextAlignment.Center);
					}
				}
				tableRow4 = TableHelpers.AddRow(this.DatasheetInfoTable, false);
				TableHelpers.AddText(tableRow4, "CPU", 1, TextAlignment.Left);
				TableHelpers.AddText(tableRow4, selectedDevice.Architecture, variants, TextAlignment.Center);
				// A memory row is added only for a memory type the device contains, and its size
				// spans all value columns.
				DeviceInfoPage.AddFormattedMemorySize(this.DatasheetInfoTable, "Flash size", "prog", selectedDevice, variants);
				DeviceInfoPage.AddFormattedMemorySize(this.DatasheetInfoTable, "EEPROM size", "eeprom", selectedDevice, variants);
				DeviceInfoPage.AddFormattedMemorySize(this.DatasheetInfoTable, "SRAM size", "data", selectedDevice, variants);
				if (selectedDevice.Variants.Any<IVariant>())
				{
					tableRow4 = TableHelpers.AddRow(this.DatasheetInfoTable, false);
					TableHelpers.AddText(tableRow4, "VCC range", 1, TextAlignment.Left);
					foreach (IVariant variant2 in selectedDevice.Variants)
					{
						string text;
						// Both limits must be positive: VccMin 1.8 and VccMax 5.5 give "1.8 - 5.5
						// V", and a zero in either gives "N/A".
						if (variant2.VccMin > 0f && variant2.VccMax > 0f)
						{
							text = string.Format("{0} - {1} V", variant2.VccMin, variant2.VccMax);
						}
						else
						{
							text = "N/A";
						}
						TableHelpers.AddText(tableRow4, text, 1, TextAlignment.Center);
					}
					tableRow4 = TableHelpers.AddRow(this.DatasheetInfoTable, false);
					TableHelpers.AddText(tableRow4, "Maximum operating speed", 1, TextAlignment.Left);
					var select = from variant in selectedDevice.Variants
					select variant.SpeedMax > 0u ? string.Format("{0} MHz", (double)variant.SpeedMax / 1000000.0) : "N/A";
					foreach (string text2 in select)
					{
						TableHelpers.AddText(tableRow4, text2, 1, TextAlignment.Center);
					}
				}
			}
			catch (OperationCanceledException)
			{
				this.cancellationSource.Dispose();
				return;
			}
			this.ProgressBarPanel.Visibility = Visibility.Collapsed;
		}

		private void AddSibInformation(Dictionary<string, object> sib)
		{
			TableHelpers.AddColumns(this.SibInfoTable, 2);
			foreach (KeyValuePair<string, object> pair in sib)
			{
				TableRow tableRow = TableHelpers.AddRow(this.SibInfoTable, false);
				TableHelpers.AddText(tableRow, pair.Key, 1, TextAlignment.Left);
				// A value that is not a string comes out as null through the as cast.
				TableHelpers.AddText(tableRow, pair.Value as string, 1, TextAlignment.Left);
			}
		}

		/// <summary>
		/// Yields an empty sequence, not null, when the device service is missing or has no summary
		/// for the name.
		/// </summary>
		private IEnumerable<IDeviceBook> GetDeviceBooks(string device)
		{
			IEnumerable<IDeviceBook> result = Enumerable.Empty<IDeviceBook>();
			IDeviceSummary deviceSummary = ATServiceProvider.DeviceService?.GetDeviceSummary(device);
			if (deviceSummary != null)
			{
				result = deviceSummary.DeviceBooks;
			}
			return result;
		}

		private static void AddFormattedMemorySize(Table dataSheetInfoTable, string label, string memoryType, IDevice device, int colspan)
		{
			if (device.ContainsMemory(memoryType))
			{
				TableRow tableRow = TableHelpers.AddRow(dataSheetInfoTable, false);
				TableHelpers.AddText(tableRow, label, 1, TextAlignment.Left);
				string text = ProgrammingDialogUtils.GetMemorySizeInBytesOrKiloBytes(device.GetMemorySize(memoryType));
				// For XMEGA flash, the XMEGA-specific flash size is appended in parentheses after
				// the byte or kilobyte size.
				if (memoryType == "prog" && device.Family.Contains("XMEGA"))
				{
					text += " (" + ProgrammingDialogUtils.GetFlashSizeForXmegaDevices(device) + ")";
				}
				TableHelpers.AddText(tableRow, text, colspan, TextAlignment.Center);
			}
		}

		private bool EnableReadButtonWhenSignatureIsMissing(string signature)
		{
			// "---" is taken to mean that no signature has been read.
			if (signature == "---")
			{
				this.DeviceInfoPanel.Visibility = Visibility.Collapsed;
				this.ReadNowPanel.Visibility = Visibility.Visible;
				return true;
			}
			this.DeviceInfoPanel.Visibility = Visibility.Visible;
			this.ReadNowPanel.Visibility = Visibility.Collapsed;
			return false;
		}

		private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString()));
			// Marking the event handled keeps the page from navigating to the link itself.
			e.Handled = true;
		}

		private void CopyButton_Click(object sender, RoutedEventArgs e)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("Detected device");
			stringBuilder.AppendLine(TableHelpers.TableToText(this.DeviceInfoTable));
			stringBuilder.AppendLine(TableHelpers.TableToText(this.SibInfoTable));
			stringBuilder.AppendLine("Datasheet information");
			stringBuilder.Append(TableHelpers.TableToText(this.DatasheetInfoTable));
			if (stringBuilder.ToString() != string.Empty)
			{
				Clipboard.SetText(stringBuilder.ToString());
				this.mainWnd.AddLogText("\nDevice information copied to clipboard");
				return;
			}
			this.mainWnd.AddLogText("\nNothing to copy");
		}

		private void Readbutton_Click(object sender, RoutedEventArgs e)
		{
			// The signature read is handed to the owning dialog's handler.
			this.mainWnd.Read_Signature_Click(sender, e);
		}
	}
}
