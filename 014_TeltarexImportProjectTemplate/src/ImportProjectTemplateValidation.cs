/*
 * Checks that a template zip holds at least one project file (.cproj, .cppproj, .asmproj or
 * .objproj) and at least one .vstemplate entry. IsValid runs two extension checks, and each one
 * opens the archive again. The second check runs only if the first passes.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Teltarex.ImportProjectTemplate
{
    public class ImportProjectTemplateValidation
    {
        private readonly string _projectTemplateFilePath = string.Empty;

        private readonly string[] ProjectTemplateFileExtensions = new string[]
        {
            ".cproj",
            ".cppproj",
            ".asmproj",
            ".objproj"
        };

        private readonly string[] VSTemplateFileExtensions = new string[]
        {
            ".vstemplate"
        };

        public ImportProjectTemplateValidation(string projectTemplateFilePath)
        {
            _projectTemplateFilePath = projectTemplateFilePath;
        }

        public bool IsValid()
        {
            return ValidateIfContains(ProjectTemplateFileExtensions) &&
                   ValidateIfContains(VSTemplateFileExtensions);
        }

        private bool ValidateIfContains(IEnumerable<string> extensions)
        {
            using (var file = ZipFile.Read(_projectTemplateFilePath))
            {
                // Each entry name is parsed as a path to get its extension, so entries in
                // subfolders count and folder entries yield no extension; the match is exact and
                // case-sensitive, so ".CPROJ" does not count.
                bool isProjectExtension = file.EntryFileNames
                                              .Select(fileName => new FileInfo(fileName))
                                              .Select(fi => fi.Extension)
                                              .Any(extension => extensions.Contains(extension));

                if (isProjectExtension)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
