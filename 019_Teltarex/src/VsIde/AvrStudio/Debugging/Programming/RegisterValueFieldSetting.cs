using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// Class for holding a setting for a specific RegisterValueField.
    /// This can be used to parse it's content as a specific enum value
    /// </summary>
    public class RegisterValueFieldSetting
    {
        /// <summary>
        /// Tooltip which can be placed anywhere in the GUI
        /// </summary>
        public String ToolTip { get; set; }

        /// <summary>
        /// The human readable caption to display in the GUI
        /// </summary>
        public String Caption { get; set; }

        /// <summary>
        /// The numerical value to pass as argument to the binding
        /// </summary>
        public UInt32 Value { get; set; }

        /// <summary>
        /// The family name of the device
        /// </summary>
        public String Family { get; set; }

        /// <summary>
        /// Returns Caption so lists and combo boxes that show the object directly display the
        /// caption.
        /// </summary>
        public override string ToString()
        {
            return this.Caption;
        }
    }
}
