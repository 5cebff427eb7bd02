/*
 * Looks up projects in an Eclipse workspace and wraps them as AVR32 projects through the factory.
 */
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse;
using ProjectImport.Core.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32
{
    public class Avr32ProjectFinder
    {
        private EclipseWorkspace workspace;
        public Avr32ProjectFinder(EclipseWorkspace workspace)
        {
            this.workspace = workspace;
        }

        public IEnumerable<AVR32Project> GetAvr32Projects()
        {
            // Deferred: each enumeration creates new wrappers, and each construction logs a
            // metric. Unlike GetAvr32Project, this requires no AVR32 nature and passes no
            // conversion settings.
            return workspace.GetProjects().Select(eclipseProject => Avr32ProjectFactory.CreateProject(eclipseProject));
        }

        /// <summary>
        /// Returns the AVR32 Project name that matches the project name.
        /// </summary>
        /// <param name="projectName">Name of the Project</param>
        /// <param name="conversitonSettings">Settings for the import tasks</param>
        /// <returns></returns>
        public AVR32Project GetAvr32Project(string projectName, ConversionSettings conversitonSettings)
        {
            EclipseProject project = workspace.GetProject(projectName);

            // Only projects listing the AVR32 nature pass; the rest raise ArgumentException naming
            // the project.
            if (!ProjectHasAvr32Nature(project))
                throw new ArgumentException(projectName + " does not have AVR32 Project Nature.");

            // Creation can still throw, for example when a managed build project has a stored
            // active name but no configurations.
            return Avr32ProjectFactory.CreateProject(project, conversitonSettings);
        }

        private bool ProjectHasAvr32Nature(EclipseProject project)
        {
            return project.Natures.Any(nature => nature == Avr32Constants.avr32ProjectNature);
        }
    }
}
