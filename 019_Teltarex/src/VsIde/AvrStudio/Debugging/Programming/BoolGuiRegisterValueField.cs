using System.Windows;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// Field shown as a single on/off value.
    /// </summary>
    public class BoolGuiRegisterValueField : GuiRegisterValueField
    {
        /// <summary>
        /// When true a value of 1 in the field value is interpreted as true
        /// </summary>
        public bool EnabledHigh { get; set; }

        /// <summary>
        /// When not null the field value is interpreted as the ValueFieldSetting
        /// (useful for special cases like bool type fields that do not have a mask as can be used to represent two fields, like JTAG WP)
        /// </summary>
        public RegisterValueFieldSetting ValueFieldSetting { get; set; }


    }
}
