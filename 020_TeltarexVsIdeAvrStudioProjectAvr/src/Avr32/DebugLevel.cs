/*
 * Four named debug levels, from none through max.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    public enum DebugLevel
    {
        none,
        Default,
        minimal,
        max
    }
}
