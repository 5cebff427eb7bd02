// Stand-in for the shell's version 11 interop types (outside code, not served by any registry): the
// interface a project factory names to say it can create projects asynchronously. The project
// factory calls none of its members.
namespace Microsoft.VisualStudio.Shell.Interop
{
    public interface IVsAsynchronousProjectCreate
    {
    }
}
