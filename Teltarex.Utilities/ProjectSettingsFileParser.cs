// A component's project settings file: property groups in the form of a project file, each for the
// configuration its condition names ("'$(Configuration)' == 'Debug'"), for all ('*'), or, without a
// condition, for the project itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Teltarex.Utilities
{
    public class ProjectSettingValue
    {
        public ProjectSettingValue(string configName, string value)
        {
            ConfigName = configName;
            Value = value;
        }

        public string ConfigName { get; private set; }

        public string Value { get; private set; }
    }

    public static class ProjectSettingsFileParser
    {
        private static readonly Regex ConfigurationCondition = new Regex(@"'\$\(Configuration\)'\s*==\s*'([^']*)'", RegexOptions.IgnoreCase);

        /// <summary>
        /// Each property with the configuration it is for, in the file's order.
        /// </summary>
        public static List<Tuple<string, ProjectSettingValue>> GetProjectProperties(string filePath)
        {
            var result = new List<Tuple<string, ProjectSettingValue>>();
            var document = XDocument.Load(filePath);
            foreach (var group in document.Root.Elements().Where(e => e.Name.LocalName == "PropertyGroup"))
            {
                var configName = string.Empty;
                var condition = (string)group.Attribute("Condition");
                if (!string.IsNullOrWhiteSpace(condition))
                {
                    var match = ConfigurationCondition.Match(condition);
                    configName = match.Success ? match.Groups[1].Value : "*";
                }
                foreach (var property in group.Elements())
                {
                    result.Add(Tuple.Create(property.Name.LocalName, new ProjectSettingValue(configName, property.Value)));
                }
            }
            return result;
        }
    }
}
