using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Services;

namespace ObvaFen.Project.Arduino.ProjectImport
{
    /// <summary>
    /// Toolchain option helpers shared by the import handlers, and the template replacement keys
    /// of the copied board assets.
    /// </summary>
    public static class ProjectImportHelper
    {
        public const string assets = "$assets$";
        public const string coreassets = "$coreassets$";

        public static ProjectToolchainOptions GetToolchainOptions(IProjectHandle projectHandle, string configName)
        {
            return projectHandle.GetToolchainOptions(configName);
        }

        public static void Commit(IProjectHandle projectHandle, ProjectToolchainOptions options, string configName)
        {
            projectHandle.Commit(options, configName);
        }

        /// <summary>
        /// Adds the paths missing from the C and C++ compilers' include paths; null when there are no options.
        /// </summary>
        public static ProjectToolchainOptions SetIncludePaths(ProjectToolchainOptions options, IEnumerable<string> includePaths)
        {
            if (options == null)
            {
                return null;
            }
            AddMissing(options.CCompiler?.IncludePaths, includePaths);
            AddMissing(options.CppCompiler?.IncludePaths, includePaths);
            return options;
        }

        /// <summary>
        /// Adds the symbols missing from the C and C++ compilers' defines; null when there are no options.
        /// </summary>
        public static ProjectToolchainOptions SetSymbolDefines(ProjectToolchainOptions options, IEnumerable<string> symbols)
        {
            if (options == null)
            {
                return null;
            }
            AddMissing(options.CCompiler?.SymbolDefines, symbols);
            AddMissing(options.CppCompiler?.SymbolDefines, symbols);
            return options;
        }

        public static string SerializeObject<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        private static void AddMissing(IList<string> list, IEnumerable<string> values)
        {
            if (list == null)
            {
                return;
            }
            foreach (var value in values.Where(v => !list.Contains(v)).ToList())
            {
                list.Add(value);
            }
        }
    }
}
