/*
 * Finds the core and sketch projects of an Arduino import in the open Visual Studio solution by
 * reading each project's ArduinoProjectType property. Each access of Core or Sketch scans the
 * solution again and returns the first matching project, or null when none matches.
 */
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Threading;

namespace ObvaFen.Project.Arduino.ProjectImport
{
    public static class ArduinoProjectTypeUtils
    {
        public static Services.IProjectHandle Core => Get(ArduinoProjectType.Core);
        public static Services.IProjectHandle Sketch => Get(ArduinoProjectType.Sketch);

        private static Services.IProjectHandle Get(ArduinoProjectType expectedProjectType)
        {
            var dte = ATServiceProvider.GetService<SDTE, DTE>();

            foreach(EnvDTE.Project project in dte.Solution.Projects)
            {
                // A project whose automation object is not an IProjectHandle gives a null handle
                // and is skipped, as is one whose property is empty or does not parse as an enum
                // value.
                var projectHandle = project.Object as IProjectHandle;
                var arduinoProjectType = projectHandle?.GetProperty("ArduinoProjectType");
                ArduinoProjectType projectType = ArduinoProjectType.Unknown;

                if (!string.IsNullOrEmpty(arduinoProjectType))
                {

                    if (Enum.TryParse(arduinoProjectType, out projectType) && expectedProjectType == projectType)
                    {
                        return projectHandle;
                    }
                }
            }

            return null;
        }

    }

}
