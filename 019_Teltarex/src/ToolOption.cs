/// <summary>
/// A tool option shown as a check box, with its default value.
/// </summary>
public class ToolOption
{
    /// <summary>
    /// Check box that presents the option; defaultvalue holds its default value as a string.
    /// </summary>
    public System.Windows.Controls.CheckBox cb;
    public string defaultvalue;
}
