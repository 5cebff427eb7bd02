// Stand-in for the managed project framework (outside code, not served by any registry):
// the project system's own assembly overrides the framework's protected internal members.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Teltarex.VsIde.AvrStudio.Project")]
