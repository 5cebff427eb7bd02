/*
 * Edits a custom programming tool's command and timeout, which are stored as project properties
 * reached through the getter and setter delegates passed to Init. Init loads both values into the
 * dependency properties and then enables the control. After that, each change to a property runs
 * its static change callback, which writes the new value back through the setter. Writes are
 * skipped while the control is disabled, and a timeout that is not a valid unsigned integer is
 * flagged rather than written.
 */
namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using Teltarex.VsIde.AvrStudio.Services.TargetService;

	/// <summary>
	/// Interaction logic for CustomProgrammingToolPropertiesUI.xaml
	/// </summary>
	public partial class CustomProgrammingToolPropertiesUI : UserControl
	{
		#region Dependency properties

		/// <summary>
		/// Set by OnTimeoutStringChanged when the timeout text fails to parse; in that case the
		/// project keeps its last valid timeout.
		/// </summary>
		public static DependencyProperty InvalidTimeoutProperty = DependencyProperty.Register(
			"InvalidTimeout",
			typeof(bool),
			typeof(CustomProgrammingToolPropertiesUI));

		public bool InvalidTimeout
		{
			get
			{
				return (bool)GetValue(InvalidTimeoutProperty);
			}
			set
			{
				SetValue(InvalidTimeoutProperty, value);
			}
		}

		public static DependencyProperty CommandStringProperty = DependencyProperty.Register(
			"CommandString",
			typeof(string),
			typeof(CustomProgrammingToolPropertiesUI),
			new FrameworkPropertyMetadata(OnCommandStringChanged));

		public static DependencyProperty TimeoutStringProperty = DependencyProperty.Register(
			"TimeoutString",
			typeof(string),
			typeof(CustomProgrammingToolPropertiesUI),
			new FrameworkPropertyMetadata(OnTimeoutStringChanged));

		public string CommandString
		{
			get
			{
				return (string)GetValue(CommandStringProperty);
			}
			set
			{
				SetValue(CommandStringProperty, value);
			}
		}

		public string TimeoutString
		{
			get
			{
				return (string)GetValue(TimeoutStringProperty);
			}
			set
			{
				SetValue(TimeoutStringProperty, value);
			}
		}

		#endregion

		private Func<string, string> getProjectProperty;
		private Action<string, object> setProjectProperty;

		public CustomProgrammingToolPropertiesUI()
		{
			InitializeComponent();
			// The control starts disabled so the change callbacks ignore edits until Init has
			// supplied the setter delegate.
			this.IsEnabled = false;
		}

		public void Init(Func<String, String> getProjectProperty,
			Action<string, object> setProjectProperty)
		{
			// If either delegate is null, nothing is loaded and the control stays disabled.
			if (getProjectProperty == null || setProjectProperty == null)
			{
				return;
			}

			this.getProjectProperty = getProjectProperty;
			this.setProjectProperty = setProjectProperty;
			// Values are loaded before enabling, so assigning them here does not write them
			// straight back to the project.
			GetPropertiesFromProject();
			this.IsEnabled = true;
		}

        public void ReloadValue()
        {
            // The control is already enabled here, so any reloaded value that differs from the one
            // shown is written back through the callbacks.
            GetPropertiesFromProject();
        }

		private void GetPropertiesFromProject()
		{
			CustomProgrammingTool.CustomToolProps props = CustomProgrammingTool.GetCustomProgrammingToolPropertiesFromProject(getProjectProperty);
			CommandString = props.Command;
			TimeoutString = props.Timeout.ToString();
		}

		private static void OnCommandStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CustomProgrammingToolPropertiesUI userControl = d as CustomProgrammingToolPropertiesUI;

			if (userControl == null)
			{
				return;
			}

			if (!userControl.IsEnabled)
			{
				return;
			}

			userControl.setProjectProperty("CustomProgrammingToolCommand", (string)e.NewValue);
		}

		private static void OnTimeoutStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CustomProgrammingToolPropertiesUI userControl = d as CustomProgrammingToolPropertiesUI;

			if (userControl == null)
			{
				return;
			}

			if (!userControl.IsEnabled)
			{
				return;
			}

			uint value;
			// Example: " 0500" parses to 500 and is stored as "500"; "-5" or "abc" fails to parse
			// and sets InvalidTimeout.
			userControl.InvalidTimeout = !UInt32.TryParse((string)e.NewValue, out value);

			if (userControl.InvalidTimeout)
			{
				return;
			}

			userControl.setProjectProperty("CustomProgrammingToolTimeout", value.ToString());
		}
	}//CustomProgrammingToolPropertiesUI
}
