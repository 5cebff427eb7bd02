/*
 * Declares a public class with no members.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse {
    public class ManagedOptionsInfo {
    }
}
