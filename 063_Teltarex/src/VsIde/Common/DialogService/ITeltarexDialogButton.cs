/*
 * Describes one dialog button: a content object and a flag that marks it as the default button.
 */
namespace Teltarex.VsIde.Common.DialogService
{
    public interface ITeltarexDialogButton
    {
        bool IsDefault { get; set; }
        object Content { get; set; }
    }
}
