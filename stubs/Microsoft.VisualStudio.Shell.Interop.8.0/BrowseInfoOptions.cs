// Stand-in for the shell's folder browser options (outside code, not served by any registry): the flag
// that asks VSBROWSEINFOW for a file-system folder.
namespace Microsoft.VisualStudio.Shell.Interop
{
    public enum __VSBROWSEINFOOPTIONS
    {
        VSBROWSE_FILESYSTEM = 1
    }
}
