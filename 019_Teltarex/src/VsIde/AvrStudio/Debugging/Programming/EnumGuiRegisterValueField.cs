/*
 * A register value field that also carries a list of named settings for its value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public class EnumGuiRegisterValueField : GuiRegisterValueField
    {
        public List<RegisterValueFieldSetting> Settings { get; set; }
    }
}
