/*
 * Finds every .vstemplate in the source tree and checks that each wizard extension it names can be
 * loaded as a type implementing IWizard from the named assembly.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Microsoft.VisualStudio.TemplateWizard;
using Xunit;

namespace Tests.ProjectTypes
{
    /// <summary>
    /// The host starts a template wizard by the assembly and the class that its template names.
    /// </summary>
    public class TemplateWizardTests
    {
        [Fact]
        public void EveryTemplateNamesAWizardOfItsAssembly()
        {
            XNamespace vs = "http://schemas.microsoft.com/developer/vstemplate/2005";
            // Templates copied into build output folders are skipped, so each source template is
            // checked once.
            string bin = Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar;
            var wizards = Directory.EnumerateFiles(Root(), "*.vstemplate", SearchOption.AllDirectories).Where(file => !file.Contains(bin))
                .SelectMany(file => XDocument.Load(file).Descendants(vs + "WizardExtension")).ToList();

            Assert.NotEmpty(wizards);
            foreach (var wizard in wizards)
            {
                string name = (string)wizard.Element(vs + "FullClassName");
                // The assembly is loaded by the name written in the template; a name that cannot
                // be resolved makes Load throw and fails the test.
                var type = Assembly.Load((string)wizard.Element(vs + "Assembly")).GetType(name);
                // The class name is the assert's message, so a failure shows which wizard is
                // missing.
                Assert.True(type != null && typeof(IWizard).IsAssignableFrom(type), name);
            }
        }

        private static string Root([CallerFilePath] string file = "")
        {
            // CallerFilePath supplies this source file's compile-time path. From
            // tests/ProjectTypes, ".." twice leads to the directory that holds tests.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
        }
    }
}
