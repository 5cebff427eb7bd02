/*
 * Describes the data a dialog works with: caption, text, an icon chosen through DialogIcon with a
 * read-only image source, optional choices with a default, the buttons, and a settable return
 * value.
 */
using System.Collections.Generic;
using System.Windows.Media;
using ObvaFen.Services;

namespace Teltarex.VsIde.Common.DialogService
{
    public interface ITeltarexDialogViewModel
    {
        object ReturnValue { get; set; }
        string Caption { get; set; }
        string Text { get; set; }
        DialogIcon Icon { get; set; }
        ImageSource IconSource { get; }
        IEnumerable<object> Choices { get; set; }
        IEnumerable<ITeltarexDialogButton> Buttons { get; } 
        object DefaultChoice { get; set; }
    }
}
