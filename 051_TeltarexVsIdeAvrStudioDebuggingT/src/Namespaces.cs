// Namespaces that the view model imports and that hold nothing it uses.
namespace Teltarex.VsIde.AVRStudio.Shell { }
