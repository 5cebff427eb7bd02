/*
 * Chooses the AVR32 project subclass from an Eclipse project's natures.
 */
using Teltarex.AVRStudio.Branding.UsageExperiencePackage;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse;
using ProjectImport.Core.Framework;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    public static class Avr32ProjectFactory
    {
        public static AVR32Project CreateProject(EclipseProject project, ConversionSettings conversionSettings = null)
        {
            // The make nature is tested first, so a project with both make and managed build
            // natures becomes a make project.
            if (IsMakeNature(project))
            {
                return new Avr32MakeProject(project, conversionSettings);
            }
            else if (IsManagedBuildNature(project))
            {
                return new Avr32ManagedBuildProject(project, conversionSettings);
            }
            else
            {
                // A project with neither nature also becomes a make project, so this method never
                // returns null.
                return new Avr32MakeProject(project, conversionSettings) { ProjectInformation = project.ProjectInformation };
            }
        }

        public static bool IsManagedBuildNature(EclipseProject project)
        {
            // Exact, case-sensitive match against each listed nature.
            return project.Natures.Any(nature => nature == Avr32Constants.managedBuildNature);
        }

        public static bool IsMakeNature(EclipseProject project)
        {
            return project.Natures.Any(nature => nature == Avr32Constants.makeNature);
        }
    }
}
