/*
 * Tests how toolchain settings stored in a project combine with an options template. The
 * properties manager reads the project XML over the template returned by a provider and replaces
 * placeholders such as ($DEVICE) with given values. It builds each group's command line from its
 * properties followed by the group action, and writes back only values that differ from the
 * template. Each test uses its own provider id, and the written XML takes that id as its root
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Library.Toolchain;
using Xunit;

namespace Tests.ToolchainLibrary
{
    public class ToolchainPropertiesTests
    {
        // An options template as a toolchain ships it: a compiler and a linker group.
        const string Template = @"<ToolchainConfiguration>
  <PropertyGroup Id='compiler' Name='Compiler' Action='-mmcu=($DEVICE)'>
    <PropertyGroup Id='compiler.general' Name='General'>
      <Properties>
        <Property Id='compiler.optimization' Name='Optimization' Type='ComboBox' Value='None'>
          <Options><Option Action='-O0'>None</Option><Option Action='-Os'>Size</Option></Options>
        </Property>
        <Property Id='compiler.wall' Name='All warnings' Type='CheckBox' Action='-Wall' Value='True' />
        <Property Id='compiler.symbols' Name='Symbols' Type='StringListEditor' Action='-D'>
          <ListValues><Value>DEBUG</Value></ListValues>
        </Property>
        <Property Id='compiler.include' Name='Include paths' Type='FolderListEditor' Action='-I' RequiresQuotes='True' />
        <Property Id='compiler.other' Name='Other flags' Type='TextBox' />
      </Properties>
    </PropertyGroup>
  </PropertyGroup>
  <PropertyGroup Id='linker' Name='Linker'>
    <PropertyGroup Id='linker.general' Name='General'>
      <Properties>
        <Property Id='linker.libs' Name='Libraries' Type='StringListEditor' Action='-l' Format='RemoveFirst:lib,RemoveLast:.a' />
        <Property Id='linker.map' Name='Map file' Type='CheckBox' Action='-Wl,-Map=""($MapFileName)""' Value='False' />
      </Properties>
    </PropertyGroup>
  </PropertyGroup>
</ToolchainConfiguration>";

        // The project's stored settings: only what differs from the template.
        const string ProjectXml = @"<AvrGcc>
  <compiler.optimization>Size</compiler.optimization>
  <compiler.include><ListValues><Value>../inc</Value></ListValues></compiler.include>
  <linker.libs><ListValues><Value>libm.a</Value></ListValues></linker.libs>
  <linker.map>True</linker.map>
</AvrGcc>";

        /// <summary>
        /// A fake template provider. A null template makes GetTemplate throw, which the
        /// missing-template test relies on.
        /// </summary>
        class Provider : IToolchainOptionsXmlTemplateProvider
        {
            readonly string _id;
            readonly string _template;

            public Provider(string id, string template)
            {
                _id = id;
                _template = template;
            }

            public string GetId()
            {
                return _id;
            }

            public string GetTemplate()
            {
                if (_template == null)
                {
                    throw new Exception("No toolchain configuration resource file available for the given project");
                }
                return _template;
            }
        }

        /// <summary>
        /// Reads the shared project XML over the provider's template. It supplies "atmega328p" and
        /// "app.map" for the ($DEVICE) and ($MapFileName) placeholders in the actions.
        /// </summary>
        static ToolchainProperties Load(IToolchainOptionsXmlTemplateProvider provider)
        {
            var replaceable = new Dictionary<string, string>
            {
                { ReplaceablePropertyNames.Device, "atmega328p" },
                { ReplaceablePropertyNames.MapFileName, "app.map" }
            };
            return ToolchainProjectPropertyManager.GetProjectProperties(ProjectXml, provider, replaceable);
        }

        [Fact]
        public void ProjectSettingsOverTemplateGiveEachGroupsCommandLine()
        {
            var provider = new Provider("CommandLine", Template);
            // Compiler: "Size" selects -Os, the template default True gives -Wall, the default
            // symbol DEBUG gives -DDEBUG, and ../inc is quoted because of RequiresQuotes. The
            // group action -mmcu=atmega328p comes last.
            var properties = Load(provider);

            // Template defaults fill what the project does not store; the group action comes last.
            Assert.Equal("-Os -Wall -DDEBUG  -I\"../inc\"   -mmcu=atmega328p ", properties.GetComputedOutput("compiler", provider));
            // Linker: libm.a loses "lib" and ".a" through the Format rules, so it gives -lm. The
            // map checkbox set to True adds its action with app.map in place of the placeholder.
            Assert.Equal("-lm  -Wl,-Map=\"app.map\" ", properties.GetComputedOutput("linker", provider));
        }

        [Fact]
        public void ChangedOptionIsWrittenBackWithTheOtherModifiedOnes()
        {
            var provider = new Provider("WriteBack", Template);
            var properties = Load(provider);
            // False differs from the template default True, so this value becomes a modified one.
            properties.SetProperty("compiler.wall", "False");
            properties.SetProperty("compiler.other", "-DVERSION=$(Version)");

            // The root element is named after the provider's id.
            var xml = XElement.Parse(ToolchainProjectPropertyManager.GetModifiedPropertyXml(properties, provider));

            Assert.Equal("WriteBack", xml.Name.LocalName);
            // Only what differs from the template is stored.
            Assert.Equal(new[] { "compiler.include", "compiler.optimization", "compiler.other", "compiler.wall", "linker.libs", "linker.map" },
                xml.Elements().Select(e => e.Name.LocalName).OrderBy(n => n, StringComparer.Ordinal).ToArray());
            // Six elements are stored: four from the project XML and two from the SetProperty
            // calls. compiler.symbols keeps its template default and is left out.
            Assert.Equal("False", xml.Element("compiler.wall").Value);
            // The dollar sign (0x24) is stored as %24.
            Assert.Equal("-DVERSION=%24(Version)", xml.Element("compiler.other").Value);
            Assert.Equal("../inc", xml.Element("compiler.include").Element("ListValues").Element("Value").Value);

            // Read back, the change holds and the default is kept.
            var reread = ToolchainProjectPropertyManager.GetProjectProperties(xml.ToString(), provider, new Dictionary<string, string>());
            // With no placeholder values, the stored False for compiler.wall is read back, and
            // compiler.symbols still gets DEBUG from the template.
            Assert.Equal("False", reread.GetToolchainPropertyValue("compiler.wall")[0]);
            Assert.Equal("DEBUG", reread.GetToolchainPropertyValue("compiler.symbols")[0]);
        }

        [Fact]
        public void UnknownOptionIsRefusedOnReadAndLeftOutOnWrite()
        {
            var provider = new Provider("Unknown", Template);
            var properties = Load(provider);

            // Reading an unknown id throws, while the Try form returns false. Asking for a group
            // the template lacks throws ArgumentException.
            Assert.Throws<InvalidOperationException>(() => properties.GetToolchainPropertyValue("compiler.nosuchoption"));
            IList<string> value;
            Assert.False(properties.TryGetToolchainPropertyValue("compiler.nosuchoption", out value));
            Assert.Throws<ArgumentException>(() => properties.GetComputedOutput("assembler", provider));

            // Setting an unknown id does not throw, but the value is never written.
            properties.SetProperty("compiler.nosuchoption", "-x");
            Assert.DoesNotContain("nosuchoption", ToolchainProjectPropertyManager.GetModifiedPropertyXml(properties, provider));
        }

        [Fact]
        public void MissingTemplateFailsAsConfigurationError()
        {
            var provider = new Provider("Missing", null);

            // The overload that takes only the provider fails as a configuration error, and its
            // message names the provider id "Missing".
            var error = Assert.Throws<ToolchainConfigurationCreationException>(() => ToolchainProjectPropertyManager.GetProjectProperties(provider));
            Assert.Contains("Missing", error.Message);
            // Asking for the default XML fails with a different exception type.
            Assert.Throws<ToolchainPropertyCreationException>(() => ToolchainProjectPropertyManager.GetDefaultProjectPropertyXml(provider));
            // XML whose root is not ToolchainConfiguration is refused as a configuration error.
            Assert.Throws<ToolchainConfigurationCreationException>(() => ToolchainConfigurationManager.CreateConfiguration("<Other />"));
        }
    }
}
