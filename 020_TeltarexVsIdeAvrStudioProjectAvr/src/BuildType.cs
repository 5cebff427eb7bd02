/*
 * Tells whether a project is built by managed build or by make.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter
{
    public enum BuildType
    {
        ManagedBuild,
        Make
    }
}
