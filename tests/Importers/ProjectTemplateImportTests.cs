/*
 * Checks that the project template importer copies a template zip into named folders under the
 * template root and refuses a zip without a .vstemplate entry. A scratch implementation of the
 * importer's utilities returns a temporary root for every template folder. It passes copying,
 * sub-folder listing and validation on to the real utilities, so the real checks run without
 * touching installed folders. Each case builds a small zip, imports it, and checks both the result
 * and whether the copy exists.
 */
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using Teltarex.ImportProjectTemplate;
using Xunit;

namespace Tests.Importers
{
    public class ProjectTemplateImportTests
    {
        // The importer's utilities, with the personal template folder in a scratch folder.
        private sealed class ScratchUtils : IImportProjectUtils
        {
            private readonly ProjectImporterUtils utils = new ProjectImporterUtils();
            /// <summary>
            /// The same root is returned for the installed, personal and installation folders, so
            /// every path the importer builds lands under the scratch folder.
            /// </summary>
            public string Root;
            public IEnumerable<string> GetProjectTemplateSubFolders(string folder) { return utils.GetProjectTemplateSubFolders(folder); }
            public string GetInstalledProjectTemplateFolder() { return Root; }
            public string GetMyDoumentsProjectTemplateFolder() { return Root; }
            public string GetCurrentInstallationDirectory() { return Root; }
            public bool FileCopy(string source, string destination) { return utils.FileCopy(source, destination); }
            public bool ValidateProjectTemplate(string path) { return utils.ValidateProjectTemplate(path); }
        }

        /// <summary>
        /// Writes a zip at dir/name with one small XML entry for each given path; only the entry
        /// names matter to validation.
        /// </summary>
        private static string MakeZip(string dir, string name, params string[] entries)
        {
            var path = Path.Combine(dir, name);
            using (var zip = new ZipFile())
            {
                foreach (var entry in entries)
                {
                    zip.AddEntry(entry, "<x/>");
                }
                zip.Save(path);
            }
            return path;
        }

        [Fact]
        public void Template_zip_is_copied_into_the_chosen_folder_and_one_without_a_template_file_is_refused()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                var utils = new ScratchUtils { Root = Path.Combine(dir, "ProjectTemplates") };
                var importer = new ProjectTemplateImporter(utils);
                var good = MakeZip(dir, "Blink.zip", "Blink/Blink.cproj", "Blink/MyTemplate.vstemplate");
                // This zip has the same layout as the good one but no .vstemplate entry, so the
                // test expects it to be refused.
                var noTemplate = MakeZip(dir, "NoTemplate.zip", "Blink/Blink.cproj", "Blink/main.c");

                // The two folder arguments nest, so the zip is expected at
                // root/Trainings/AVR/Blink.zip.
                Assert.True(importer.Import(good, "Trainings", "AVR"));
                Assert.True(File.Exists(Path.Combine(utils.Root, "Trainings", "AVR", "Blink.zip")));

                // A null second folder would place the copy directly under Trainings, and a
                // refusal must leave no file there.
                Assert.False(importer.Import(noTemplate, "Trainings", null));
                Assert.False(File.Exists(Path.Combine(utils.Root, "Trainings", "NoTemplate.zip")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
