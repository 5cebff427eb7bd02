/*
 * Dialog for adding, editing or deleting one entry of a toolchain list setting, behaving as a
 * string, folder or file list editor. ItemValue seeds the text box when the window loads, and OK
 * writes the converted text back to it before closing. For folders, the text is normalised by
 * AdjustRootDirectory and then, depending on the relative-path checkbox, rewritten relative to or
 * absolute under GetProjectDirectoryPath, the active project's folder joined with its active
 * configuration name. Browse opens a folder browser or a file dialog, whose initial folder is
 * resolved the same way.
 */
namespace ObvaFen.Library.Toolchain
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using ObvaFen.Services;
	using EnvDTE;
	using Microsoft.VisualStudio.PlatformUI;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.Win32;

	using ButtonMessageBox = System.Windows.MessageBox;
	using Window = System.Windows.Window;

	internal partial class ToolchainPropertyListItemForm : DialogWindow
	{
		/// <summary>
		/// Set once in the constructor; they choose the editor behaviour and make up the title
		/// text.
		/// </summary>
		private ToolchainConfigurationUiType _configType;
		private ListItemActionType _actionType;
		private string _displayName;

		internal ToolchainPropertyListItemForm(ToolchainConfigurationUiType configType, ListItemActionType actionType,
			string displayName)
		{
			this.InitializeComponent();
			this._configType = configType;
			this._actionType = actionType;
			this._displayName = displayName;
		}

		/// <summary>
		/// Initial text when the window loads; after OK it holds the converted entry.
		/// </summary>
		internal string ItemValue { get; set; }

		private void OnOkButtonClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			// In the folder editor, a non-empty entry that is not an existing folder (a relative one
			// is looked up in the project configuration folder) and does not start with "$" closes
			// the dialog as cancelled rather than saving it; "$" entries pass unchecked.
			if (this._configType == ToolchainConfigurationUiType.FolderListEditor)
			{
				if (!string.IsNullOrEmpty(this.textBoxItem.Text) &&
					(this.textBoxItem.Text.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || !Directory.Exists(Path.Combine(GetProjectDirectoryPath(), this.textBoxItem.Text))) &&
					!this.textBoxItem.Text.StartsWith("$", StringComparison.OrdinalIgnoreCase))
				{
					this.DialogResult = false;
					return;
				}
			}

			// ItemValue is updated before the check below, so it changes even when the dialog then
			// stays open.
			this.ItemValue = this.GetItemValue(this.textBoxItem.Text);
			// The checkbox is visible only in the folder editor, so other editors skip this check.
			if (setRelativePath.Visibility == System.Windows.Visibility.Visible)
			{
				try
				{
					// Check whether if the items entered by the user are valid
					// If items are wrong then it throws an error.
					Path.IsPathRooted(ItemValue);
				}
				catch (ArgumentException)
				{
					System.Windows.MessageBox.Show("Invalid characters entered, Enter a vaild path.", "Teltarex Studio", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
					// Returning without setting DialogResult keeps the dialog open for correction.
					return;
				}
			}

			this.DialogResult = true;
		}

		private void OnCancelButtonClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		/// <summary>
		/// Uses the first active solution project, cuts its full name at the last backslash and
		/// appends the configuration name: "C:\Work\App\App.proj" with "Debug" gives
		/// "C:\Work\App\Debug". With no such project the result is empty, and Path.Combine then
		/// leaves a relative entry unchanged.
		/// </summary>
		public static string GetProjectDirectoryPath()
		{
			var directoryPath = string.Empty;
			var projectFullName = string.Empty;
			var studio = Package.GetGlobalService(typeof(SDTE)) as EnvDTE.DTE;
			var projects = studio.ActiveSolutionProjects as Array;
			if (projects.Length > 0)
			{
				var project = projects.GetValue(0) as Project;
				if (project != null)
				{
					string fullName = project.FullName;
					projectFullName = fullName.Remove(fullName.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase));
					string configuration = project.ConfigurationManager.ActiveConfiguration.ConfigurationName;
					directoryPath = Path.Combine(projectFullName, configuration);
				}
			}

			return directoryPath;
		}

		/// <summary>
		/// The string editor hides this button, and this handler does nothing for that type.
		/// </summary>
		private void OnButtonBrowseClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this._configType == ToolchainConfigurationUiType.FolderListEditor)
			{
				var dialogService = ATServiceProvider.DialogService;
				if (dialogService != null)
				{
					string initialSelectionPath = null;
					// Text naming an existing folder is used as typed; otherwise a relative entry
					// is tried under the project directory.
					if (Directory.Exists(this.textBoxItem.Text))
					{
						initialSelectionPath = this.textBoxItem.Text;
					}
					// Text with characters invalid in a path leaves the browser at its own start folder.
					else if (this.textBoxItem.Text.IndexOfAny(Path.GetInvalidPathChars()) < 0)
					{
						string relativeFolderPath = AdjustRootDirectory(this.textBoxItem.Text);
						if (!Path.IsPathRooted(relativeFolderPath))
						{
							//Combine the relative path with project path
							string innerDirectoryPath = Path.GetFullPath(Path.Combine(GetProjectDirectoryPath(), relativeFolderPath));
							if (Directory.Exists(innerDirectoryPath))
							{
								initialSelectionPath = innerDirectoryPath;
							}
						}
						else
						{
							// A rooted path that does not exist starts the browser in the user's
							// Personal folder under the studio's display name.
							initialSelectionPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ATServiceProvider.StudioInfoService.DisplayName);
						}
					}

					string result = null;
					try
					{
						result = dialogService.ShowEnhancedFolderBrowserDialog("Select Folder", initialSelectionPath);
					}
					catch (ServiceUnresolvedException reason)
					{
						ATServiceProvider.StatusService.ReportStatusInteractive(new Status(StatusType.Warning, StatusSeverity.High, reason.Message, reason));
					}
					catch (BrowserDialogFailedException reason)
					{
						ATServiceProvider.StatusService.ReportStatusInteractive(new Status(StatusType.Warning, StatusSeverity.High, reason.Message, reason));
					}

					if (result != null)
					{
						this.textBoxItem.Text = result;
						this.textBoxItem.Focus();
					}
				}
			}
			else if (this._configType == ToolchainConfigurationUiType.FileListEditor)
			{
				// Allows a single file, whose full path replaces the text.
				var openFileDialog = new System.Windows.Forms.OpenFileDialog()
				{
					Title = "Select file",
					Multiselect = false
				};

				if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					this.textBoxItem.Text = openFileDialog.FileName;
					this.textBoxItem.Focus();
				}
			}
		}

		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			this.textBoxItem.Text = this.ItemValue;

			// Check if the configuration type is a folder list tyoe.
			// Display settings for relative paths also in this case.
			this.textBlockSelectionInfoHeader.Text = this._displayName;
			// E.g. Edit with "Include paths" gives "Edit Include paths".
			this.Title = string.Format(
				CultureInfo.CurrentCulture,
				"{0} {1}",
				this._actionType.ToString(),
				this._displayName);
			this.setRelativePath.Visibility = System.Windows.Visibility.Hidden;
			try
			{
                if (this._configType == ToolchainConfigurationUiType.StringListEditor)
                {
                    this.buttonBrowse.Visibility = System.Windows.Visibility.Hidden;
                }
				if (this._configType == ToolchainConfigurationUiType.FolderListEditor)
				{
					this.setRelativePath.Visibility = System.Windows.Visibility.Visible;
                    // An existing relative value starts with the checkbox ticked; a null value is
                    // not rooted, so it is ticked too.
                    this.setRelativePath.IsChecked = !Path.IsPathRooted(this.ItemValue);
				}
			}
			catch (ArgumentException)
			{
				System.Windows.MessageBox.Show("Invalid characters entered, Enter a vaild path.", "Teltarex Studio", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
			}

			this.textBoxItem.Focus();
		}

		/// <summary>
		/// Leaves string and file entries unchanged. After an ArgumentException, it shows a message
		/// and returns whatever value it had reached.
		/// </summary>
		private string GetItemValue(string specifiedTextValue)
		{
			string listItemValue = specifiedTextValue;

			try
			{
				if (this._configType == ToolchainConfigurationUiType.FolderListEditor)
				{
					listItemValue = AdjustRootDirectory(specifiedTextValue);
					if (this.setRelativePath.IsChecked.Value)
					{
						// Entries with no leading segment in common with the project directory,
						// including relative or "$" entries, come back unchanged.
						listItemValue = EvaluateRelativePath(GetProjectDirectoryPath(), listItemValue);
					}
					else if (!string.IsNullOrEmpty(listItemValue) && !Path.IsPathRooted(listItemValue)
						&& !string.IsNullOrEmpty(Path.GetDirectoryName(listItemValue)))
					{
						// Handle relative path
						listItemValue = Path.GetFullPath(Path.Combine(GetProjectDirectoryPath(), listItemValue));
					}
				}
			}
			catch (ArgumentException)
			{
				System.Windows.MessageBox.Show("Invalid characters entered, Enter a vaild path.", "Teltarex Studio", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
			}

			return listItemValue;
		}

		/// <summary>
		/// A bare root such as "C:\" has a null directory name and becomes "C:\.", with a separator
		/// added first when it is missing. Any other input, or any exception, returns the text
		/// unchanged.
		/// </summary>
		private static string AdjustRootDirectory(string specifiedTextValue)
		{
			string listItemValue = specifiedTextValue;
			try
			{
				if (!string.IsNullOrEmpty(specifiedTextValue) && Path.IsPathRooted(specifiedTextValue) &&
					(Path.GetDirectoryName(specifiedTextValue)) == null)
				{
					if (!(specifiedTextValue.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase) ||
						specifiedTextValue.EndsWith("/", StringComparison.OrdinalIgnoreCase)))
					{
						listItemValue = specifiedTextValue + Path.DirectorySeparatorChar;
					}
					listItemValue = Path.Combine(listItemValue, ".");
				}
			}
			catch (Exception)
			{
				listItemValue = specifiedTextValue;
			}

			return listItemValue;
		}

		/// <summary>
		/// Splits both paths only on Path.DirectorySeparatorChar and counts leading segments that
		/// match ignoring case. E.g. base "C:\Work\App\Debug" and target "C:\Work\Lib\inc" share
		/// two segments, giving "../.." for App and Debug, then "/Lib/inc". The result joins
		/// segments with forward slashes.
		/// </summary>
		private static string EvaluateRelativePath(string mainDirPath, string absoluteFilePath)
		{
			string[] firstPathParts = mainDirPath.Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
			string[] secondPathParts = absoluteFilePath.Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);

			int sameCounter = 0;
			for (int i = 0; i < Math.Min(firstPathParts.Length, secondPathParts.Length); i++)
			{
				if (!firstPathParts[i].ToUpperInvariant().Equals(secondPathParts[i].ToUpperInvariant()))
				{
					break;
				}

				sameCounter++;
			}

			// With no shared first segment, such as a different drive, no relative form is built.
			if (sameCounter == 0)
			{
				return absoluteFilePath;
			}

			string newPath = string.Empty;
			for (int i = sameCounter; i < firstPathParts.Length; i++)
			{
				if (i > sameCounter)
				{
					newPath += "/";
				}

				newPath += "..";
			}

			// If mainDirPath is fully contained in the target, the path starts at ".", so
			// "C:\Proj" and "C:\Proj\inc" give "./inc" and equal paths give ".".
			if (newPath.Length == 0)
			{
				newPath = ".";
			}

			for (int i = sameCounter; i < secondPathParts.Length; i++)
			{
				newPath += "/";
				newPath += secondPathParts[i];
			}

			return newPath;
		}
	}
}
