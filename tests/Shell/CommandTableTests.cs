using System;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace Tests.Shell
{
    // The command tables (.vsct) that the host reads from the packages' menu resources, against the code that handles
    // their commands: each GUID and id a table declares equals the field of the same name in its part's built assembly
    // (GuidList's string or Guid, PkgCmdIDList's id, a CommandID). Groups and menus the code doesn't name, and a command
    // set that the code holds only as literals, have no such field.
    public class CommandTableTests
    {
        static readonly XNamespace Vsct = "http://schemas.microsoft.com/VisualStudio/2005-10-18/CommandTable";

        [Fact]
        public void EachGuidAndIdOfATableEqualsTheConstantOfItsName()
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
            string[] tables = Directory.GetFiles(root, "*.vsct", SearchOption.AllDirectories);
            Assert.NotEmpty(tables);
            foreach (string table in tables)
            {
                string dir = Path.GetDirectoryName(table);
                string project = Path.Combine(dir, Path.GetFileName(dir) + ".csproj");
                string name = XDocument.Load(project).Descendants("AssemblyName").Select(e => e.Value).FirstOrDefault() ?? Path.GetFileNameWithoutExtension(project);
                Type[] types;
                // The tests' own copy where they reference the part, so that no second copy of it is loaded.
                string own = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".dll");
                try { types = Assembly.LoadFrom(File.Exists(own) ? own : Directory.GetFiles(Path.Combine(dir, "bin"), name + ".dll", SearchOption.AllDirectories).First()).GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                Func<string, object[]> constants = n => types.Select(t => Field(t, n)).Where(f => f != null).Select(f => f.GetValue(null)).ToArray();

                XDocument doc = XDocument.Load(table);
                var layout = doc.Descendants(Vsct + "Group").Concat(doc.Descendants(Vsct + "Menu")).Select(e => (string)e.Attribute("id")).ToList();
                foreach (XElement set in doc.Descendants(Vsct + "GuidSymbol"))
                {
                    string setName = (string)set.Attribute("name");
                    object[] guids = constants(setName).Concat(constants(setName + "String")).ToArray();
                    var ids = set.Elements(Vsct + "IDSymbol").Select(s => new { Name = (string)s.Attribute("name"), Value = Convert.ToInt32((string)s.Attribute("value"), 16) })
                        .Select(s => new { s.Name, s.Value, Found = constants(s.Name) }).ToList();
                    if (guids.Length == 0 && ids.All(i => i.Found.Length == 0))
                        continue;
                    Assert.True(guids.Length > 0, table + ": no field " + setName);
                    foreach (object guid in guids)
                        Assert.Equal(new Guid((string)set.Attribute("value")), guid is Guid ? (Guid)guid : new Guid((string)guid));
                    foreach (var id in ids)
                    {
                        Assert.True(id.Found.Length > 0 || layout.Contains(id.Name), table + ": no field " + id.Name);
                        foreach (object value in id.Found)
                            Assert.Equal(id.Value, value is CommandID ? ((CommandID)value).ID : Convert.ToInt32(value));
                    }
                }
            }
        }

        // A type built on a WPF type doesn't load here (WPF doesn't run under Mono); it holds no command ids.
        static FieldInfo Field(Type type, string name)
        {
            try { return type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic); }
            catch (TypeLoadException) { return null; }
        }
    }
}
