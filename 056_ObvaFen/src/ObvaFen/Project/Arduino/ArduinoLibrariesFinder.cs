/*
 * Finds the library folders an Arduino sketch uses by running the IDE's arduino_debug.exe on it
 * with a verify, verbose build and English messages. The process's standard output is read as it
 * runs. ProcessOutputDataHandler subscribes to the output events in its constructor and keeps only
 * lines containing "Using library". StartAndWait blocks until the build exits. GetLibraries then
 * turns each kept line into a folder path, so each call takes as long as that build.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;

namespace ObvaFen.Project.Arduino
{
    public sealed class ArduinoLibrariesFinder
    {
        public class ProcessOutputDataHandler
        {
            private Process process;

            private List<string> libraries;

            public ProcessOutputDataHandler(Process process)
            {                
                this.process = process;
                libraries = new List<string>();

                // Subscribing here, before StartAndWait calls BeginOutputReadLine, means no output
                // line is raised without a listener.
                process.OutputDataReceived += proc_OutputDataReceived;
            }

            public IEnumerable<string> GetParsedLibraries()
            {
                return this.libraries;
            }

            public void proc_OutputDataReceived(object sender, DataReceivedEventArgs e)
            {
                if (e == null)
                    return;

                string result = e.Data;

                // A null Data value marks the end of the output stream, so it is ignored like a
                // blank line.
                if (string.IsNullOrEmpty(result))
                    return;

                if (result.Contains("Using library"))
                {
                    libraries.Add(result);
                }
                else
                    return;
            }

            internal void StartAndWait()
            {                
                process.EnableRaisingEvents = true;
                process.Start();
                // Asynchronous line reading may only begin after Start and needs
                // RedirectStandardOutput, which GetArduinoProcessInfo sets.
                process.BeginOutputReadLine();
                // WaitForExit without a timeout also waits for redirected output events to be
                // handled, so the libraries list is complete when it returns.
                process.WaitForExit();

                if (process != null)
                {
                    process.CancelOutputRead();
                }
            }
        }

        private string fullPathToSketch;
        private string idePath;

        public ArduinoLibrariesFinder(string fullPathToSketch, string idePath)
        {
            this.idePath = idePath;
            this.fullPathToSketch = fullPathToSketch;            
        }

        private IEnumerable<string> BuildArduinoSketch()
        {
               
               ProcessOutputDataHandler handler = CreateProcessHandler();
               handler.StartAndWait();
               var parsedBuildLogInfo = handler.GetParsedLibraries();
         
               return parsedBuildLogInfo != null? parsedBuildLogInfo : Enumerable.Empty<string>();
        }

        private ProcessOutputDataHandler CreateProcessHandler()
        {
            ProcessOutputDataHandler handler = new ProcessOutputDataHandler(new Process
            {
                StartInfo = GetArduinoProcessInfo()
            });
            return handler;
        }

        private ProcessStartInfo GetArduinoProcessInfo()
        {
            return new ProcessStartInfo
            {
                Arguments = string.Format("--verify --verbose-build --pref editor.languages.current=en \"{0}\"", fullPathToSketch),
                FileName = Path.Combine(idePath, "arduino_debug.exe"),
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
        }

        public List<string> GetLibraries()
        {
            int keyValuePairCount = 2;
            char[] dotSeperator = new char[] { ':' };

            List<string> paths = new List<string>();
            var libs = BuildArduinoSketch();

            foreach (var lib in libs)
            {
                #region is a legacy library? have to remove that suffix
                // The 9 characters of " (legacy)" are cut off before splitting, and such paths are
                // added as is, without the src check.
                if (lib.EndsWith(" (legacy)"))
                {
                    paths.Add(lib.Substring(0, lib.Length - 9).Split(dotSeperator, keyValuePairCount).ElementAt(1).Trim());
                    continue;
                } 
                #endregion

                // Splitting on ':' into at most 2 parts keeps a drive-letter colon: "Using library
                // Servo: C:\libs\Servo" gives "Using library Servo" and " C:\libs\Servo", and the
                // trimmed second part is the path.
                string path = lib.Split(dotSeperator, keyValuePairCount).ElementAt(1).Trim(); //the path is the path we want

                if (IsOldPathStyle(path))
                {
                    paths.Add(Path.Combine(path, "src"));
                }
                else
                {
                    paths.Add(path);
                }
            }

            return paths;
        }

        /// <summary>
        /// True when the library folder has a direct src subfolder, in which case GetLibraries
        /// returns that src folder; a folder that does not exist makes EnumerateDirectories throw.
        /// </summary>
        private static bool IsOldPathStyle(string libraryPath)
        {
            return Directory.EnumerateDirectories(libraryPath, "src", SearchOption.TopDirectoryOnly).Any();
        }
    }
}
