// Namespaces that the engine imports and from which it uses no type.
namespace Microsoft.VisualStudio.Debugger.Interop.UnmanagedPDM { }
namespace Teltarex.VsIde.AvrStudio.Services.DataBreakpointService { }
