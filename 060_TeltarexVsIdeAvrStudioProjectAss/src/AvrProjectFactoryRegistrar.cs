/*
 * Builds the data that registers the assembler project type with AvrProjectFactory. That data is
 * the project file template embedded in this assembly, the .asmproj extension and a replacement
 * table. The table starts with $Language$ mapped to ASSEMBLY and is then passed by reference to
 * ProjectFileCustomizer, which can change it before registration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Utilities;
using Teltarex.VsIde.AvrStudio.Project.Management;


namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    public static class AvrProjectFactoryRegistrar
    {
        public const string AssemblerProjectType = "Assembler";

        private const string projectExtension = ".asmproj";

        /// <summary>
        /// Register assembler project type.
        /// </summary>
        public static void Register()
        {
           AvrProjectFactory.Register(CreateAsmProjectCreationData());
        }

        private static ProjectCreationData CreateAsmProjectCreationData()
        {
            string projectFileContent = GetProjectFileContent();

            Dictionary<String, String> replacements = new Dictionary<String, String>();
            replacements.Add(@"$Language$", @"ASSEMBLY");
            ProjectFileCustomizer.PerformCustomChangesToProjectFile(ref replacements, "ATTiny10", false);

            return new ProjectCreationData(AssemblerProjectType, projectExtension, projectFileContent, replacements);
        }
        
        private static string GetProjectFileContent()
        {
            string projectFileContent;
            // The resource name must match the embedded template's manifest name exactly.
            using (Stream sMcuCompiler = Assembly.GetExecutingAssembly().GetManifestResourceStream("Teltarex.VsIde.AvrStudio.Project.Assembler.Resources.Assembler.asmproj"))
            {
                using (StreamReader reader = new StreamReader(sMcuCompiler))
                {
                    projectFileContent = reader.ReadToEnd();
                }
            }
            return projectFileContent;
        }

    }
}
