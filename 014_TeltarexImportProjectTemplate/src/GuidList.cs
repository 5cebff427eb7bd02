/*
 * Holds the package and command-set GUIDs as strings for the attributes, plus a parsed Guid of the
 * command set for building command IDs.
 */
using System;

namespace Teltarex.ImportProjectTemplate
{
    static class GuidList
    {
        public const string guidImportProjectTemplatePkgString = "f7bf3f6d-65cf-4a4c-9cfc-da574c84ef96";
        public const string guidImportProjectTemplateCmdSetString = "2f830f22-ab1b-4521-bf3e-41917f5ef926";

        public static readonly Guid guidImportProjectTemplateCmdSet = new Guid(guidImportProjectTemplateCmdSetString);
    };
}
