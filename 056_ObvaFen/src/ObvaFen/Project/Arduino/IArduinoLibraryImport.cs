/*
 * Contract for importing Arduino libraries into a project, with settable properties for the
 * libraries to import and the Arduino IDE path, a loader of the available libraries, and a method
 * that adds the selected ones given as string pairs.
 */
using System.Collections;
using System.Collections.Generic;
using Arduino.IDE.Library;

namespace ObvaFen.Project.Arduino
{
    /// <summary>
    /// Arduino library import into the active project.
    /// </summary>
    public interface IArduinoLibraryImport
    {
        IList ArduinoLibrariesToImport { get; set; }
        string ArduinoIDEPath { get; set; }
        IEnumerable<ArduinoLibrary> LoadArduinoLibraries();
        void AddLibraries(List<KeyValuePair<string, string>> selectedLibraries);
    }
}
