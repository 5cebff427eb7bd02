/*
 * Enumerations shared by the component actions: the add or remove operation, the file category an
 * action handles, and a file attribute kind.
 */
namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions
{
    enum ComponentAction
    {
        Add,
        Remove
    };

    enum FileCategory
    {
        none,
        doc,
        header,
        include,
        library,
        @object,
        source,
        image,
        other,
        linkerScript,
        libraryPrefix
    };

    enum FileAttribute
    {
        template,
        source,
        misc,
        config        
    };
}
