using System.Windows;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// Field shown as a number unless a ValueFieldSetting is given.
    /// </summary>
    public class IntGuiRegisterValueField : GuiRegisterValueField
    {
        /// <summary>
        /// When not null the field value is interpreted as the ValueFieldSetting
        /// (useful for special cases where numbers are not linear, i.e. FreqRange in XMega)
        /// </summary>
        public RegisterValueFieldSetting ValueFieldSetting { get; set; }

    }
}
