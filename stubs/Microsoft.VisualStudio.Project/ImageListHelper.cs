// Stand-in for the managed project framework (outside code, not served by any registry):
// the image-list helper that project-system files name in a using alias.
namespace Microsoft.VisualStudio.Project
{
    public static class ImageListHelper
    {
    }
}
