/*
 * Maps a pack file's descriptor to the object that handles it when a component is added or
 * removed. The Category text is parsed into FileCategory, and a switch then picks one of the
 * static handler instances. Within a category, the Attribute string separates template sources
 * from plain sources, and SelectString separates project-property and debug-hook files from other
 * files. The same instances are returned on every call, so all files of a category share one
 * handler object.
 */
using System;
using ObvaFen.Services.Pack;
using Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions;

namespace Teltarex.VsIde.ObvaFen.ProjectComponentActions.Actions
{
    static class ComponentActionFactory
    {
        // instances of whole component toolchain action tasks
        private static readonly IncludePathAction IncludePathActionInstance = new IncludePathAction();
        private static readonly HeaderFileScriptAction HeaderFileScriptActionInstance = new HeaderFileScriptAction();
        private static readonly LinkerScriptAction LinkerScriptActionInstance = new LinkerScriptAction();
        private static readonly TemplateFileAction TemplateFileActionInstance = new TemplateFileAction();
        private static readonly SourceFileAction SourceFileActionInstance = new SourceFileAction();
        private static readonly SpecFileAction SpecFileActionInstance = new SpecFileAction();
        private static readonly OtherFileAction OtherFileActionInstance = new OtherFileAction();
        private static readonly LibraryFileAction LibraryFileActionInstance = new LibraryFileAction();
        private static readonly ProjectPropertyAction ProjectPropertyActionInstance = new ProjectPropertyAction();
        private static readonly DebugHooksAction DebugHooksActionInstance = new DebugHooksAction();

        // returns handler for file action based on the nature of the file
        internal static IComponentAction GetComponentAction(IFileInfo fileInfo)
        {
            FileCategory fileCategoryType;
            try
            {
                // Enum.Parse is case-sensitive here, so "Include" does not match include. A null
                // Category throws ArgumentNullException, which derives from ArgumentException, so
                // it also lands in the catch below.
                fileCategoryType = (FileCategory)Enum.Parse(typeof(FileCategory), fileInfo.Category);
            }
            catch (ArgumentException)
            {
                // Unknown or missing categories fall to none, which has no case in the switch, so
                // the method returns null for them.
                fileCategoryType = FileCategory.none;
            }

            switch (fileCategoryType)
            {
                case FileCategory.include:
                    return IncludePathActionInstance;
                case FileCategory.header:
                    return HeaderFileScriptActionInstance;
                case FileCategory.linkerScript:
                    return LinkerScriptActionInstance;
                case FileCategory.library:
                    return LibraryFileActionInstance;
                case FileCategory.source:
                    // A source file whose Attribute equals "template" gets the template handler.
                    // The cast gives both branches of the conditional a common type.
                    return fileInfo.Attribute == FileAttribute.template.ToString() ? (IComponentAction)TemplateFileActionInstance : SourceFileActionInstance;
                case FileCategory.libraryPrefix:
                    return SpecFileActionInstance;
                case FileCategory.other:
                    // Exact, case-sensitive match. Anything else in the other category, including
                    // a null SelectString, goes to the generic other-file handler.
                    if (fileInfo.SelectString == "ProjectProperties")
                    {
                        return ProjectPropertyActionInstance;
                    }
                    else if(fileInfo.SelectString == "DebugHooks")
                    {
                        return DebugHooksActionInstance;
                    }
                    else
                    {
                        return OtherFileActionInstance;
                    }
                // Reached for none and for any category without a case. ProjectActionHandler skips
                // files whose handler is null.
                default:
                    return null;
            }
        }
    }
}
