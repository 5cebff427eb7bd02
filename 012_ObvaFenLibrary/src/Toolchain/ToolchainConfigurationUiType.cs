using System;

namespace ObvaFen.Library.Toolchain
{
	/// <summary>
	/// Maps to Type='xyz' in Property element. 
	/// </summary>
	public enum ToolchainConfigurationUiType
	{
		/// <summary>
		/// None is the default value of this enum, so any Type that is not set maps to it.
		/// </summary>
		None,
		TextBox,
		CheckBox,
		MultiLineTextBox,
		GroupBox,
		ComboBox,
		StringListEditor,
		FileListEditor,
		FolderListEditor
	}	
}
