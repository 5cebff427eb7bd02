/*
 * Lets the user register a tool that cannot be detected automatically, reached over a serial port
 * or over IP. Simulators are left out. The constructor fills the tool list. Selecting a tool shows
 * either the serial block or the IP block; for serial tools it also loads the port names. The port
 * handler keeps the chosen port in chosenPort and labels it with the device caption from WMI.
 * Apply calls AddTool and then closes the dialog. AddTool builds the connection string from the
 * chosen tool and port, or from the IP text boxes, and passes it to the target service; if a piece
 * is missing, it returns without adding anything.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ObvaFen.Services;
using ObvaFen.Services.Tool;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using System;
using System.Management;

namespace Teltarex.VsIde.AvrStudio.Debugging.TargetView
{
	/// <summary>
	/// Interaction logic for AddTargetDialog.xaml
	/// </summary>
	public partial class AddTargetDialog
	{
		private readonly ITargetService targetService;
		private readonly IToolInfoService toolInfoService;

		/// <summary>
		/// Set by the constructor when exactly one tool is offered, and by
		/// toolComboBox_SelectionChanged; while it is null, AddTool does nothing.
		/// </summary>
		private IToolInfo chosenTool;
		/// <summary>
		/// Holds the serial port picked in the combo box or, for IP tools, the string built in
		/// AddTool; it becomes the last argument of AddNonDetectableTarget.
		/// </summary>
		private String chosenPort;



		public AddTargetDialog()
		{
			InitializeComponent();
			this.targetService = ATServiceProvider.GetService<STargetService, ITargetService>();
			this.toolInfoService = ATServiceProvider.ToolService;
			List<IToolInfo> tools = toolInfoService.GetNonDetectableTools().Where(e => e.Type != ToolBundleName.Simulator).ToList();

			toolComboBox.ItemsSource = tools;

			// With exactly one tool it is preselected and its connection block shown; with zero or
			// several tools nothing is preselected.
			if (tools.Count == 1)
			{
				this.chosenTool = tools[0];
				toolComboBox.SelectedIndex = 0;
				ToolConnectionLinkType connLinkType = this.chosenTool.ToolConnection.GetToolConnectionLinkType();
				if (connLinkType == ToolConnectionLinkType.Serial) 
				{
					this.SetSerialToolConnectionBlockVisibility(Visibility.Visible);
				}
				else if(connLinkType == ToolConnectionLinkType.Ip)
				{
					this.SetIPToolConnectionBlockVisibility(Visibility.Visible);
				}
			} 



		}

		private void ApplyClick(object sender, RoutedEventArgs e)
		{
			AddTool();
			this.Close();
		}

		private void CancelClick(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void AddTool()
		{
			// If a service or the tool is missing, Apply just closes without adding a target; the
			// same happens for a serial tool with no port chosen.
			if(targetService == null || toolInfoService == null || chosenTool == null)
				return;
			if (chosenTool.ToolConnection.GetToolConnectionLinkType() == ToolConnectionLinkType.Serial)
			{
				if (String.IsNullOrEmpty(chosenPort))
					return;
				targetService.AddNonDetectableTarget(chosenTool.Type, chosenTool.ToolConnection.GetToolConnectionTypeAsString(), string.Empty, chosenPort);
			} else if (chosenTool.ToolConnection.GetToolConnectionLinkType() == ToolConnectionLinkType.Ip)
			{
				// When IpConnectHost is checked, the two text boxes are joined: host "board" and
				// port "5000" give "board:5000". Otherwise the serial-number text is used as it
				// stands.
				chosenPort = this.IpConnectHost.IsChecked == true ? string.Format("{0}:{1}", ipAddressTextBox.Text, ipPortTextBox.Text) : ipSerialTextBox.Text;
				targetService.AddNonDetectableTarget(chosenTool.Type, chosenTool.ToolConnection.GetToolConnectionTypeAsString(), string.Empty, chosenPort);

			}

		}

		#region CommandHandlers

		private void HelpCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ShellServices.Help().DisplayTopicFromF1Keyword("Teltarex.VsIde.AvrStudio.Debugging.TargetView.AddSTK500");
			e.Handled = true;
		}

		private void CloseCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			this.Close();
		}
		#endregion

		private void toolComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			this.chosenTool = toolComboBox.SelectedItem as IToolInfo;
			if (this.chosenTool == null)
				return;

			if (this.chosenTool.ToolConnection.GetToolConnectionLinkType() == ToolConnectionLinkType.Serial)
			{
				this.SetSerialToolConnectionBlockVisibility(Visibility.Visible);
				serialToolConnectionLabel.Content = string.Format("Select {0} port", this.chosenTool.ToolConnection.GetToolConnectionLinkTypeAsString());
				List<string> portNames = SerialPort.GetPortNames().ToList();
				serialToolConnectionComboBox.ItemsSource = portNames;
				// A port is picked automatically only when exactly one exists; the handler is then
				// called directly with null arguments, so chosenPort and the label are set as for
				// a user choice.
				if (portNames.Count == 1)
				{
					serialToolConnectionComboBox.SelectedIndex = 0;
					chosenPort = portNames[0];
					serialToolConnectionComboBox_SelectionChanged(null, null);
				} 
			}
			else if(this.chosenTool.ToolConnection.GetToolConnectionLinkType() == ToolConnectionLinkType.Ip)
			{
				this.SetIPToolConnectionBlockVisibility(Visibility.Visible);
			}
		}

		/// <summary>
		/// Making one block visible collapses the other, so the serial and IP panels are never
		/// shown together; the nested call passes Collapsed, which ends the mutual calls.
		/// </summary>
		private void SetSerialToolConnectionBlockVisibility(Visibility visibility)
		{
			this.toolConnectionSeparator.Visibility = visibility;
			this.serialConnectionTypePanel.Visibility = visibility;
			if (visibility == Visibility.Visible)
			{
				SetIPToolConnectionBlockVisibility(Visibility.Collapsed);
			}
		}

		private void SetIPToolConnectionBlockVisibility(Visibility visibility)
		{
			this.toolConnectionSeparator.Visibility = visibility;
			this.ipConnectionTypePanel.Visibility = visibility;
			if (visibility == Visibility.Visible)
			{
				SetSerialToolConnectionBlockVisibility(Visibility.Collapsed);
			}
		}

		private void SetToolConnectionPropertiesBlockVisibility(Visibility visibility)
		{
			this.toolConnectionPropertiesSeparator.Visibility = visibility;
			this.connectionPropertiesPanel.Visibility = visibility;
		}

		private void serialToolConnectionComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			chosenPort = this.serialToolConnectionComboBox.SelectedValue?.ToString();
			// With no selection chosenPort stays null, and AddTool then treats the port as not
			// chosen.
			if (chosenPort == null)
				return;
			serialToolConnectionLabel.Content = GetComPortCaption(chosenPort);
		}


		private string GetComPortCaption(string port)
		{
			try
			{
				const string query = "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0 AND Caption LIKE \"%({0})%\"";
				// Backslashes and double quotes are escaped so the port name fits inside the
				// quoted WQL LIKE pattern; for "COM3" the pattern becomes %(COM3)%.
				string escapedPort = port.Replace("\\", "\\\\").Replace("\"", "\\\"");
				ManagementObjectSearcher searcher = new ManagementObjectSearcher($@"root\CIMV2", string.Format(query, escapedPort));

				// Returns the first caption that contains the port name among devices with
				// ConfigManagerErrorCode 0; no match, or any exception from WMI, gives an empty
				// string, which then becomes the label text.
				foreach (var comPortInfo in searcher.Get().Cast<ManagementObject>().Select(queryObj => queryObj["Caption"].ToString()).Where(caption => caption.Contains(port)))
				{
					return comPortInfo;
				}
			}
			catch (Exception)
			{
			}

			return String.Empty;
		}




    }
}
