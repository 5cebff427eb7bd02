/*
 * Keeps a process-wide, two-way mapping between source paths recorded in an object file and the
 * source files on disk now, plus a flag that says whether an object file is being debugged.
 * InitializeDebugContext only raises the flag. DisposeDebugContext lowers it and empties both
 * maps, so mappings added before a session stay until that call. Keys are normalized with
 * Path.GetFullPath, which resolves relative paths against the current directory, then given
 * forward slashes and compared case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public static class ObjectFileDebugContext
    {
        #region Fields (3)

        /// <summary>
        /// Keyed by the normalized object-file path; values are normalized current paths.
        /// </summary>
        private static readonly IDictionary<string, string> ObjectSourceToCurrentSourceFilePathMapper;

        /// <summary>
        /// Keyed by the normalized current path; values keep the object-file path exactly as the
        /// caller passed it. For example, adding (C:\obj\main.c, C:\src\main.c) stores
        /// C:/src/main.c pointing to C:\obj\main.c, with the backslashes kept.
        /// </summary>
        private static readonly IDictionary<string, string> CurrentSourceToObjectSourceFilePathMapper;

        #endregion Fields

        #region Constructors (1)

        static ObjectFileDebugContext()
        {
            ObjectSourceToCurrentSourceFilePathMapper = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            CurrentSourceToObjectSourceFilePathMapper = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        }

        #endregion Constructors

        #region Properties (1)

        public static bool IsDebuggingObjectFile { get; set; }

        #endregion Properties

        #region Methods (5)

        // Public Methods (5) 

        public static void InitializeDebugContext()
        {
            IsDebuggingObjectFile = true;
        }

        public static void DisposeDebugContext()
        {
            IsDebuggingObjectFile = false;
            ClearMappedSourceFilePaths();
        }

        /// <summary>
        /// Normalizes the query the same way keys were stored, so C:\OBJ\main.c finds an entry
        /// added as c:/obj/main.c. Null or empty input returns false with a null result and never
        /// reaches the map.
        /// </summary>
        public static bool TryGetCurrentSourceFilePath(string objectSourceFilePath, out string currentSourceFilePath)
        {
            var isSucceeded = false;
            currentSourceFilePath = null;
            if (!string.IsNullOrEmpty(objectSourceFilePath))
            {
                var path = Path.GetFullPath(objectSourceFilePath).Replace('\\', '/');
                isSucceeded = ObjectSourceToCurrentSourceFilePathMapper.TryGetValue(path, out currentSourceFilePath);
            }
            return isSucceeded;
        }

        /// <summary>
        /// Mirror of the lookup above over the reverse map. On success it yields the object path in
        /// its original, un-normalized form.
        /// </summary>
        public static bool TryGetObjectSourceFilePath(string currentSourceFilePath, out string objectSourceFilePath)
        {
            var isSucceeded = false;
            objectSourceFilePath = null;
            if (!string.IsNullOrEmpty(currentSourceFilePath))
            {
                var path = Path.GetFullPath(currentSourceFilePath).Replace('\\', '/');
                isSucceeded = CurrentSourceToObjectSourceFilePathMapper.TryGetValue(path, out objectSourceFilePath);
            }
            return isSucceeded;
        }

        /// <summary>
        /// Does nothing if either path is null or empty. Indexer assignment overwrites, so the last
        /// call for a path wins. If two object paths map to one current path, the forward map keeps
        /// both, but the reverse map keeps only the last.
        /// </summary>
        public static void AddMappedSourceFilePath(string objectFileSourceFilePath, string currentSourceFilePath)
        {
            if (!string.IsNullOrEmpty(objectFileSourceFilePath) && !string.IsNullOrEmpty(currentSourceFilePath))
            {
                var objectFileSourcePath = Path.GetFullPath(objectFileSourceFilePath).Replace('\\', '/');
                var currentSourcePath = Path.GetFullPath(currentSourceFilePath).Replace('\\', '/');

                ObjectSourceToCurrentSourceFilePathMapper[objectFileSourcePath] = currentSourcePath;
                CurrentSourceToObjectSourceFilePathMapper[currentSourcePath] = objectFileSourceFilePath;
            }
        }

        #endregion Methods

        #region Methods (1)

        // Private Methods (1) 

        private static void ClearMappedSourceFilePaths()
        {
            CurrentSourceToObjectSourceFilePathMapper.Clear();
            ObjectSourceToCurrentSourceFilePathMapper.Clear();
        }

        #endregion Methods
    }
}
