/*
 * Holds one GCC build configuration read from an AVR Studio 4 project and rewrites its include and
 * library folders for the new project. Both list methods resolve each folder against rootPath when
 * it is not rooted and strip trailing separators. They then make the result relative to
 * studio5ProjectFolder through PackageUtilities.MakeRelative. The constructor creates every list
 * and the memory settings, so callers can add to them without null checks.
 */
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4 {
    public class AvrStudio4GccProjectConfigProperties
    {

        public AvrStudio4GccProjectConfigProperties()
        {
            OptionList = new List<OptionsInfo>();
            IncludeDirList = new List<String>();
            LibDirList = new List<String>();
            LibList = new List<String>();
            LinkObjectsList = new List<String>();
            MemorySettings = new AvrStudio4GccMemorySettings();
        }


        public String Name { get; internal set; }
        public bool UseExternalMakeFile { get; internal set; }
        public String ExternalMakeFile { get; internal set; }
        public String Part { get; internal set; }
        public String Hex { get; internal set; }
        public String List { get; internal set; }
        public String Map { get; internal set; }
        public String OutputFileName { get; internal set; }
        public String OutputDir { get; internal set; }
        public String IsDirty { get; internal set; }
        public List<OptionsInfo> OptionList { get; internal set; }
        public List<String> IncludeDirList { get; internal set; }
        public List<String> LibDirList { get; internal set; }
        public List<String> LibList { get; internal set; }
        public List<String> LinkObjectsList { get; internal set; }
        public String OptionsForAll { get; internal set; }
        public string LinkerOptions { get; internal set; }
        public AvrStudio4GccMemorySettings MemorySettings { get; internal set; }

        /// <summary>
        /// The output keeps the order and count of IncludeDirList, duplicates included. For
        /// example, "inc\" under root "C:\p" becomes "C:\p\inc" before it is made relative.
        /// </summary>
        public List<String> GetIncludeDirectoryList(String rootPath, String studio5ProjectFolder)
        {
            var returnIncludeDirList = new List<String>();

            foreach (String includePath in IncludeDirList)
            {
                String AbsPath;
                // Relative entries are resolved against rootPath, not against the process's
                // current directory.
                if (!Path.IsPathRooted(includePath))
                {
                    String path = Path.Combine(rootPath, includePath);
                    AbsPath = TrimTrailingBackSlash(path);
                }
                else
                {
                    AbsPath = TrimTrailingBackSlash(includePath);

                }
                
                // Trimming happens before this call, so MakeRelative gets a path without a
                // trailing separator.
                String relPath = PackageUtilities.MakeRelative(studio5ProjectFolder, AbsPath);

                returnIncludeDirList.Add(relPath);

            }


            return returnIncludeDirList;
        }

        /// <summary>
        /// Only one kind of separator is trimmed, but TrimEnd removes every repeat of it. With '\'
        /// as the main separator, "a\\\" becomes "a", while "a/\" becomes "a/" because only the
        /// first branch runs. A null path throws.
        /// </summary>
        private String TrimTrailingBackSlash(String path)
        {
            if(path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return path.TrimEnd(Path.DirectorySeparatorChar);
            }
            else if(path.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                return path.TrimEnd(Path.AltDirectorySeparatorChar);
            }

            return path;
        } 

        /// <summary>
        /// The steps match GetIncludeDirectoryList, applied to LibDirList.
        /// </summary>
        public List<String> GetLibDirectoryList(String rootPath, String studio5ProjectFolder)
        {
            var returnLibDirList = new List<String>();

            foreach (String libPath in LibDirList)
            {
                // As for the include folders, the trailing separator is removed.
                String AbsPath = TrimTrailingBackSlash(Path.IsPathRooted(libPath) ? libPath : Path.Combine(rootPath, libPath));
                String relPath = PackageUtilities.MakeRelative(studio5ProjectFolder, AbsPath);

                returnLibDirList.Add(relPath);

            }


            return returnLibDirList;
        }
    }
}
