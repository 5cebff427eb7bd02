/*
 * Reads the build artifact settings of one Eclipse CDT configuration node: the file name, the
 * artifact type, the extension and the prefix. The constructor only stores the configuration node,
 * the archiver tool info and the project directory, so the four properties stay unset until
 * ParseArtifactInfo runs. Inside that call the order matters: the type is set first, because the
 * default extension and the prefix both depend on it. A static library takes its prefix from the
 * archiver's parsed toolchain properties, and every other type gets an empty prefix.
 */
using System.IO;
using System.Xml;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse {
    public class ManagedArtifactInfo {
        // AVR32 Studio 6 artifact type values
        private static readonly string Avr32ArtefactExeType = "org.eclipse.cdt.build.core.buildArtefactType.exe";
        /// <summary>
        /// SetArtefactType compares against these strings with exact, case-sensitive equality; any
        /// other value, including a missing attribute read as empty, yields ArtifactType.None.
        /// </summary>
        private static readonly string Avr32ArtefactSharedType = "org.eclipse.cdt.build.core.buildArtefactType.sharedLib";
        private static readonly string Avr32ArtefactStaticType = "org.eclipse.cdt.build.core.buildArtefactType.staticLib";
              
        private XmlNode ConfigNode;
        /// <summary>
        /// May be null; GetStaticLibraryArtifactPrefix then returns an empty prefix.
        /// </summary>
        private ManagedToolInfo CArchiverToolInfo;

        // Is needed to get the default artifact name.
        private string ProjectDirectory;

        public string ArtifactName {
            get;
            set;
        }

        public string ArtifactExtension {
            get;
            set;
        }

        public string ArtifactPrefix {
            get;
            set;
        }

        public ArtifactType ArtifactType {
            get;
            set;
        }

        public ManagedArtifactInfo(XmlNode configNode, ManagedToolInfo cArchiverToolInfo, string projectDirectory) {
            this.ConfigNode = configNode;
            this.CArchiverToolInfo = cArchiverToolInfo;
            this.ProjectDirectory = projectDirectory;
        }

        /// <summary>
        /// If the type resolves to None and the configuration has no artifactExtension attribute,
        /// GetDefaultArtifactExtension throws InvalidOperationException, so this call can fail on
        /// unknown project types.
        /// </summary>
        public void ParseArtifactInfo() {
            // Eg Name : ${ProjName}2013-10-31_16-56-18 present in the project file has to be replaced with name of the project.
            ArtifactName = GetArtifactName();
            SetArtefactType(GetAttributeValue(ConfigNode, "buildArtefactType"));
            var artifactExtension = GetAttributeValue(ConfigNode, "artifactExtension");
            if (!string.IsNullOrEmpty(artifactExtension)) {
                ArtifactExtension = artifactExtension;
            } else {
                // Runs after SetArtefactType, so the switch sees the type just parsed: a static
                // library with no extension attribute gets "a".
                ArtifactExtension = GetDefaultArtifactExtension();
            }
            ArtifactPrefix = ArtifactType == ArtifactType.StaticLibrary ? GetStaticLibraryArtifactPrefix() : string.Empty;
        }

        private string GetArtifactName() {
            string artifactName = GetAttributeValue(ConfigNode, "artifactName");
            if (!string.IsNullOrEmpty(artifactName)) {
                // Uses the last path segment of the project directory, e.g. directory
                // "C:\work\Blinky" turns "${ProjName}_dbg" into "Blinky_dbg"; an empty or missing
                // attribute is returned unchanged as empty.
                artifactName = artifactName.Replace("${ProjName}", Path.GetFileName(ProjectDirectory));
            }
            return artifactName;
        }

        private string GetDefaultArtifactExtension() {
            switch (ArtifactType) {
                case ArtifactType.Executable:
                    return "elf";
                case ArtifactType.StaticLibrary:
                    return "a";
                case ArtifactType.SharedLibrary:
                    return "so";
                default:
                    throw new System.InvalidOperationException("Unknown Artifact Type : " + this.ArtifactType);
            }
        }

        private void SetArtefactType(string artefactTypeValue) {
            // Try to parse artifact type read from the project file
            if (artefactTypeValue == Avr32ArtefactExeType) {
                ArtifactType = ArtifactType.Executable;
            } else if (artefactTypeValue == Avr32ArtefactStaticType) {
                ArtifactType = ArtifactType.StaticLibrary;
            } else if (artefactTypeValue == Avr32ArtefactSharedType) {
                ArtifactType = ArtifactType.SharedLibrary;
            } else {
                ArtifactType = ArtifactType.None;
            }
        }

        /// <summary>
        /// Returns an empty string, never null, when the node has no attributes or lacks the named
        /// one, which is why callers test with IsNullOrEmpty or direct comparison.
        /// </summary>
        private string GetAttributeValue(XmlNode node, string attributeName) {
            string attributeValue = string.Empty;
            if (node.Attributes != null) {
                var attribute = node.Attributes[attributeName];
                if (attribute != null) {
                    attributeValue = attribute.Value;
                }
            }
            return attributeValue;
        }

        // Read the output prefix of the archiver, e.g. lib.
        private string GetStaticLibraryArtifactPrefix() {
            if (CArchiverToolInfo == null || CArchiverToolInfo.ToolChainProperties.Count == 0) {
                return string.Empty;
            }

            // Looks up the archiver output option among the properties the archiver tool parsed
            // and returns its string form.
            return CArchiverToolInfo.ToolChainProperties.GetStudio5ToolChainValue("cdt.managedbuild.tool.gnu.archiver.output").ToString();
        }
    }
}
