namespace Teltarex.VsIde.AvrStudio.Project.Management.SolutionFileUpgrader
{
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    /// <summary>
    /// Writes a legacy .avrsln solution as an .atsln beside it. Each legacy .avrgccproj project is
    /// copied to a C or C++ project file by its Language, and its solution entry names that file
    /// and the C or C++ project type; the project keeps its GUID.
    /// </summary>
    public class AvrSlnFileUpgrader : ISolutionUpgrader
    {
        private const string CProjectType = "{54F91283-7BC4-4236-8FF9-10F437C3AD48}";
        private const string CppProjectType = "{E66E83B9-2572-4076-B26E-6BE79FF3018A}";

        private static readonly Regex LegacyProjectEntry = new Regex(
            "^Project\\(\"[^\"]*\"\\) = \"(?<name>[^\"]*)\", \"(?<path>[^\"]*\\.avrgccproj)\", \"(?<guid>[^\"]*)\"", RegexOptions.IgnoreCase);

        private readonly string _oldSlnFile;

        public AvrSlnFileUpgrader(string oldSlnFile)
        {
            _oldSlnFile = oldSlnFile;
        }

        public string ObvaFenSlnFile
        {
            get { return Path.ChangeExtension(_oldSlnFile, ".atsln"); }
        }

        public void CreateObvaFenSln()
        {
            string folder = Path.GetDirectoryName(_oldSlnFile);
            var lines = File.ReadAllLines(_oldSlnFile).Select(line =>
            {
                Match entry = LegacyProjectEntry.Match(line);
                if (!entry.Success)
                {
                    return line;
                }
                string path = entry.Groups["path"].Value;
                // Solution entries separate folders with backslashes.
                string file = Path.Combine(folder, path.Replace('\\', Path.DirectorySeparatorChar));
                string language = GetLanguageFromOldProjectFile(file);
                CloneOldProjectFile(language, file);
                return ConstructUpgradedProjectEntryInSolutionFile(language, entry.Groups["name"].Value, path, entry.Groups["guid"].Value);
            }).ToArray();
            File.WriteAllLines(ObvaFenSlnFile, lines, Encoding.UTF8);
        }

        public bool CloneOldProjectFile(string language, string projectPath)
        {
            string newPath = Path.ChangeExtension(projectPath, ProjectExtension(language));
            if (File.Exists(newPath))
            {
                return false;
            }
            File.Copy(projectPath, newPath);
            return true;
        }

        public string ConstructUpgradedProjectEntryInSolutionFile(string languge, string projectName, string projectPath, string projectGuid)
        {
            return string.Format("Project(\"{0}\") = \"{1}\", \"{2}\", \"{3}\"", IsCpp(languge) ? CppProjectType : CProjectType,
                projectName, Path.ChangeExtension(projectPath, ProjectExtension(languge)), projectGuid);
        }

        public string GetLanguageFromOldProjectFile(string projectFile)
        {
            XElement language = XDocument.Load(projectFile).Descendants().FirstOrDefault(element => element.Name.LocalName == "Language");
            return language == null || string.IsNullOrWhiteSpace(language.Value) ? "C" : language.Value.Trim();
        }

        private static bool IsCpp(string language)
        {
            return language == "CPP" || language == "C++";
        }

        private static string ProjectExtension(string language)
        {
            return IsCpp(language) ? ".cppproj" : ".cproj";
        }
    }
}
