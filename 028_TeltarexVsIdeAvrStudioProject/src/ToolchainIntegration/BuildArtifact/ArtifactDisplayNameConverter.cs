namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.BuildArtifact
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Converts Artifact names to Display names and vice versa
    /// Artifact names are defined in the project file and cannot be changed
    /// 
    /// Display names are used for showing to users in UI.
    /// </summary>
    public class ArtifactDisplayNameConverter
    {
        /// <summary>
        /// Artifact name for an executable
        /// </summary>
        public const string Executable = "Executable";

        /// <summary>
        /// Artifact name for a static lib
        /// </summary>
        public const string StaticLibrary = "StaticLibrary";

        private const string DisplayNameExecutable = "Executable";
        private const string DisplayNameStaticLibrary = "Static Library";

        /// <summary>
        /// Lookups ignore case, so "executable" and "static library" also match.
        /// </summary>
        public static readonly IDictionary<string, string> ArtifactNameToDisplayNameDictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        public static readonly IDictionary<string, string> DisplayNameToArtifactNameDictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Adding an artifact kind needs only a new pair here, because the static constructor fills
        /// both dictionaries. Display names must stay unique, or the reverse map keeps only the
        /// last pair.
        /// </summary>
        private static readonly Tuple<string, string>[] TuplesArtifactNameAndDisplayName = new[]
        {
            new Tuple<string, string>(Executable, DisplayNameExecutable),
            new Tuple<string, string>(StaticLibrary, DisplayNameStaticLibrary)
        };

        /// <summary>
        /// Static field initializers run before this body, so both dictionaries and the pair array
        /// already exist.
        /// </summary>
        static ArtifactDisplayNameConverter()
        {
            // Load in the Dictionaries
            foreach (var tuple in TuplesArtifactNameAndDisplayName)
            {
                ArtifactNameToDisplayNameDictionary[tuple.Item1] = tuple.Item2;
                DisplayNameToArtifactNameDictionary[tuple.Item2] = tuple.Item1;
            }
        }

        /// <summary>
        /// Converts the artifact name to the display name
        /// </summary>
        /// <param name="artifactName"></param>
        /// <returns></returns>
        public static string ArtifactNameToDisplayName(string artifactName)
        {
            // A null name throws ArgumentNullException from ContainsKey before the message below
            // is built.
            if (!ArtifactNameToDisplayNameDictionary.ContainsKey(artifactName))
            {
                // An unknown name throws rather than returning null, so callers must pass a known
                // artifact name.
                throw new Exception(String.Format("Could not find the artifact name for '{0}'", artifactName ?? String.Empty));
            }

            return ArtifactNameToDisplayNameDictionary[artifactName];
        }

        /// <summary>
        /// Converts the display name to the artifact name
        /// </summary>
        /// <param name="displayName"></param>
        /// <returns></returns>
        public static string DisplayNameToArtifactName(string displayName)
        {
            // A null name throws ArgumentNullException from ContainsKey. An unknown name throws
            // below.
            if (!DisplayNameToArtifactNameDictionary.ContainsKey(displayName))
            {
                throw new Exception(String.Format("Could not find the display name associated with display name '{0}'", displayName ?? String.Empty));
            }

            return DisplayNameToArtifactNameDictionary[displayName];
        }
    }
}
