/*
 * Adds or strips options given under the "include", "linkerScript" and "library" keys of a
 * dictionary. The targets are include-path lists, library search paths, library names and a
 * miscellaneous linker-settings string. When the key is missing, each method returns its input
 * unchanged. Most list methods work on a copy; RemoveIncludePaths is the only one that edits the
 * list it is given. AddLinkerScript and RemoveLinkerScript form a pair: Remove swaps the -T option
 * for the "($LinkerScript)" placeholder, and Add puts a -T option back in its place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolInformation
{
    public static class ArmProjectToolchainOptionsHelper
    {
        /// <summary>
        /// Returns a copy with each missing include path appended at the end, keeping the existing
        /// order.
        /// </summary>
        public static IList<string> AddIncludePaths(
            IList<string> includePaths, IDictionary<string, IList<string>> optionsToAdd)
        {
            if (!optionsToAdd.ContainsKey("include"))
            {
                return includePaths;
            }
            var newIncludes = new List<string>(includePaths);
            // Where is evaluated lazily, so Contains sees the entries added earlier in this loop.
            // For example, [a] plus [b, b, a] gives [a, b].
            foreach (var include in
                optionsToAdd["include"]
                    .Where(include => !newIncludes.Contains(include)))
            {
                newIncludes.Add(include);
            }
            return newIncludes;
        }

        /// <summary>
        /// Edits the caller's list in place and returns that same list.
        /// </summary>
        public static IList<string> RemoveIncludePaths(
            IList<string> includePaths, IDictionary<string, IList<string>> optionsToRemove)
        {
            if (!optionsToRemove.ContainsKey("include"))
            {
                return includePaths;
            }
            // Each listed path removes only its first matching entry. A path listed twice can
            // remove two copies.
            foreach (var include in
                optionsToRemove["include"].Where(includePaths.Contains))
            {
                includePaths.Remove(include);
            }
            return includePaths;
        }

        /// <summary>
        /// Adds the directory of the first linker-script entry as a search path, e.g.
        /// "scripts\app.ld" adds "scripts". Other linker-script entries are ignored.
        /// </summary>
        public static IList<string> AddLinkerScriptPathToLibrarySearchPaths(
            IList<string> includePaths, IDictionary<string, IList<string>> optionsToAdd)
        {
            if (!optionsToAdd.ContainsKey("linkerScript"))
            {
                return includePaths;
            }
            var libPath = optionsToAdd["linkerScript"].FirstOrDefault();
            if (string.IsNullOrEmpty(libPath))
            {
                return includePaths;
            }
            var librariesPath = Path.GetDirectoryName(libPath);
            var newIncludes = new List<string>(includePaths);
            if (!(newIncludes.Contains(librariesPath)))
            {
                newIncludes.Add(librariesPath);
            }
            return newIncludes;
        }

        /// <summary>
        /// Returns a new list in which every entry has had "/" replaced by "\", even when nothing
        /// is removed.
        /// </summary>
        public static IList<string> RemoveLinkerScriptPathFromLibrarySearchPaths(
            IList<string> includePaths, IDictionary<string, IList<string>> optionsToRemove)
        {
            if (!optionsToRemove.ContainsKey("linkerScript"))
            {
                return includePaths;
            }
            var libPath = optionsToRemove["linkerScript"].FirstOrDefault();
            if (string.IsNullOrEmpty(libPath))
            {
                return includePaths;
            }
            // A value ending in ".ld" is treated as a file, and its directory is removed. Any
            // other value is removed as a directory itself.
            var librariesPath = libPath.Replace(@"/", @"\");
            if (librariesPath.EndsWith(".ld"))
            {
                librariesPath = Path.GetDirectoryName(libPath);
            }
            includePaths = includePaths.Select(i => i.Replace(@"/", @"\")).ToList();
            includePaths.Remove(librariesPath);
            return includePaths;
        }

        /// <summary>
        /// Returns the string unchanged if it is null, has no linker-script key, or has neither the
        /// placeholder nor a -T option.
        /// </summary>
        public static string AddLinkerScript(string miscellaneousSettings, IDictionary<string, IList<string>> optionsToAdd)
        {
            if (null == miscellaneousSettings || !optionsToAdd.ContainsKey("linkerScript") )
            {
                return miscellaneousSettings;
            }
            var libPath = optionsToAdd["linkerScript"].FirstOrDefault();
            if (string.IsNullOrEmpty(libPath))
            {
                return miscellaneousSettings;
            }
            var file = Path.GetFileName(libPath);          
            // Only the file name is kept, e.g. "boards\app.ld" gives "-Tapp.ld".
            var ptToAdd = "-T" + file;

            // Every placeholder in the string is replaced.
            if (miscellaneousSettings.Contains("($LinkerScript)"))
            {
                return miscellaneousSettings.Replace("($LinkerScript)", ptToAdd);
            }

            // \w stops at "-" and ".", so a token like "-Tmy-board.ld" is not matched and stays as
            // it is.
            Regex regex = new Regex(@"-T\w+\.ld");
            if (!regex.IsMatch(miscellaneousSettings))
            {
                return miscellaneousSettings;
            }
            return regex.Replace(miscellaneousSettings, ptToAdd);
        }

        /// <summary>
        /// Turns the linker script's -T option back into the placeholder so that AddLinkerScript
        /// can fill it in again later.
        /// </summary>
        public static string RemoveLinkerScript(string miscellaneousSettings, IDictionary<string, IList<string>> optionsToRemove)
        {
            if (null == miscellaneousSettings || !optionsToRemove.ContainsKey("linkerScript") )
            {
                return miscellaneousSettings;
            }

            var libPath = optionsToRemove["linkerScript"].FirstOrDefault();
            if (string.IsNullOrEmpty(libPath))
            {
                return miscellaneousSettings;
            }
            var file = Path.GetFileName(libPath);         

            var ptToRemove = "-T" + file;

            // The pattern is built from the file name as written, so characters such as "." keep
            // their regex meaning.
            Regex regex = new Regex(ptToRemove);
            if (!regex.IsMatch(miscellaneousSettings))
            {
                return miscellaneousSettings;
            }

            return regex.Replace(miscellaneousSettings, "($LinkerScript)");
        }

        /// <summary>
        /// Adds the directory of each "library" entry once, with "/" turned into "\" first, e.g.
        /// "lib/arm/libm.a" gives "lib\arm".
        /// </summary>
        public static IList<string> AddLibrarySearchPaths(
            IList<string> librarySearchPaths, IDictionary<string, IList<string>> optionsToAdd)
        {
            if (!optionsToAdd.ContainsKey("library") || !optionsToAdd["library"].Any())
            {
                return librarySearchPaths;
            }
            IList<string> newLibSearchPaths = new List<string>(librarySearchPaths);
            var libPaths = optionsToAdd["library"].Select(libPath => Path.GetDirectoryName(libPath.Replace(@"/", @"\")));
            foreach (var libPath in libPaths)
            {
                if (!newLibSearchPaths.Contains(libPath))
                {
                    newLibSearchPaths.Add(libPath);
                }
            }
            return newLibSearchPaths;
        }

        /// <summary>
        /// Works on a copy and removes one matching directory for each listed library. Two
        /// libraries in one directory can therefore remove two entries.
        /// </summary>
        public static IList<string> RemoveLibrarySearchPaths(
            IList<string> librarySearchPaths, IDictionary<string, IList<string>> optionsToRemove)
        {
            if (!optionsToRemove.ContainsKey("library") || !optionsToRemove["library"].Any())
            {
                return librarySearchPaths;
            }
            IList<string> newLibSearchPaths = new List<string>(librarySearchPaths);
            var libPaths = optionsToRemove["library"].Select(libPath => Path.GetDirectoryName(libPath.Replace(@"/", @"\")));
            foreach (var libPath in libPaths)
            {
                newLibSearchPaths.Remove(libPath);
            }
            return newLibSearchPaths;
        }

        /// <summary>
        /// Adds only the file name of each library, e.g. "lib\arm\libm.a" adds "libm.a", and skips
        /// names already in the list.
        /// </summary>
        public static IList<string> AddLibraries(
            IList<string> libraries, IDictionary<string, IList<string>> optionsToAdd)
        {
            if (!optionsToAdd.ContainsKey("library") || !optionsToAdd["library"].Any())
            {
                return libraries;
            }
            IList<string> newLibraries = new List<string>(libraries);
            var libs = optionsToAdd["library"].Select(Path.GetFileName);
            foreach (var lib in libs)
            {
                if (!newLibraries.Contains(lib))
                {
                    newLibraries.Add(lib);
                }
            }
            return newLibraries;
        }

        /// <summary>
        /// Removes the first copy of each listed library file name from a copy of the list.
        /// </summary>
        public static IList<string> RemoveLibraries(
            IList<string> libraries, IDictionary<string, IList<string>> optionsToRemove)
        {
            if (!optionsToRemove.ContainsKey("library") || !optionsToRemove["library"].Any())
            {
                return libraries;
            }
            IList<string> newLibraries = new List<string>(libraries);
            var libs = optionsToRemove["library"].Select(Path.GetFileName);
            foreach (var lib in libs)
            {
                newLibraries.Remove(lib);
            }
            return newLibraries;
        }
    }
}
