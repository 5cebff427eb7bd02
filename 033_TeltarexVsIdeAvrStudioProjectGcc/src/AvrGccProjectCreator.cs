/*
 * Creates a new GCC project file on disk from a template embedded in the assembly.
 * CreateAvrGcc32Project reads the template text and replaces its tokens with values that
 * ProjectFileCustomizer supplies for the given device. It then writes the result into the target
 * directory and returns the path it wrote.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using Teltarex.VsIde.AvrStudio.Project.Management;
using Microsoft.VisualStudio.Project;
using Teltarex.VsIde.AvrStudio.Project.Gcc;
using ObvaFen.Utilities;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc
{
    public static class AvrGccProjectCreator
    {
        private const string projectExtension = ".avrgccproj";
        public static string CreateAvrGcc32Project(string dirName, string projectName, string device, string tool)
        {
            var projectFileContent = GetProjectFileContent();

            PerformReplacementsInProjectFile(ConstructReplacementDictionary(device, tool), ref projectFileContent);

            return SaveModifiedProjectFile(projectFileContent, dirName, projectName);
        }

        private static string SaveModifiedProjectFile(string projectFileContent, string dirName, string projectName)
        {
            string projectPath = Path.Combine(dirName, projectName);
            // A name such as Blink becomes Blink.avrgccproj, while Blink.xml keeps its own
            // extension.
            if (string.IsNullOrEmpty(Path.GetExtension(projectPath)))
            {
                // projectName contains no extension - so we add it.
                projectPath += projectExtension;
            }
            // StreamWriter creates the file or overwrites an existing one at that path, and throws
            // if the directory does not exist.
            using (StreamWriter sw = new StreamWriter(projectPath))
            {
                sw.Write(projectFileContent);
            }
            return projectPath;
        }

        private static void PerformReplacementsInProjectFile(Dictionary<string, string> replacementDictionary, ref string projectFileContent)
        {
            var tokenProcessor = new TokenProcessor();
            foreach (KeyValuePair<string, string> replacePair in replacementDictionary)
            {
                // The pairs are applied one after another to the same string, in the dictionary's
                // enumeration order.
                tokenProcessor.ReplaceTokens(ref projectFileContent, new ReplacePairToken(replacePair.Key, replacePair.Value));
            }
        }
        private static Dictionary<string, string> ConstructReplacementDictionary(string device, string tool)
        {
            var replacementDictionary = new Dictionary<string, string>();
            // The customizer fills this new, empty dictionary with the token pairs for the device.
            ProjectFileCustomizer.PerformCustomChangesToProjectFile(ref replacementDictionary, device, false);
            return replacementDictionary;
        }

        private static string GetProjectFileContent()
        {
            using (Stream projectFileStream 
                = Assembly.GetExecutingAssembly().
                   GetManifestResourceStream(
                        "Teltarex.VsIde.AvrStudio.Project.Gcc.Templates.Projects.AvrGCC.Avrgcc.avrgccproj"))
	        {
                string projectFileContent = "";
		         // If the resource is not found, the content stays empty, and an empty project
		         // file is still written.
		         if (projectFileStream != null)
		         {
		             using (StreamReader streamReader = new StreamReader(projectFileStream))
		             {
		                 projectFileContent = streamReader.ReadToEnd();
		             }
		         }
                return projectFileContent;
	        }
        }

    }

    public class ProjectCreationOptions
    {
        private string DeviceName {get;set;}

        private string Tool {get;set;}
    }
}
