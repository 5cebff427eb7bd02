/*
 * Checks how ArduinoSourceFilesManager.Copy lays out one library in a project. NotingProject
 * records the source and destination of every AddFile call. The library's headers go below
 * include/libraries/<name> and its sources below src/libraries/<name>, each keeping its folder
 * inside the library. The test compares the sorted destinations with the three folders expected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Extensibility.Toolchain;
using ObvaFen.Project.Arduino.ProjectImport;
using ObvaFen.Services;
using Xunit;

namespace Tests.Importers
{
    public class ArduinoLibraryCopyTests
    {
        // A project that notes the files added to it.
        private sealed class NotingProject : IProjectHandle
        {
            /// <summary>
            /// One source and destination pair for each added file.
            /// </summary>
            public readonly List<Tuple<string, string>> Added = new List<Tuple<string, string>>();
            /// <summary>
            /// Only this overload records; every shorter overload forwards to it with defaults, so
            /// each call is noted once.
            /// </summary>
            public void AddFile(string source, string destination, bool link, string buildSettings, string metadata, bool overwrite) { Added.Add(Tuple.Create(source, destination)); }
            public void AddFile(string source, string destination, bool link, string buildSettings, string metadata) { AddFile(source, destination, link, buildSettings, metadata, false); }
            public void AddFile(string source, string destination, bool link, string buildSettings) { AddFile(source, destination, link, buildSettings, null, false); }
            public void AddFile(string source, string destination, bool link) { AddFile(source, destination, link, null, null, false); }
            public void AddFile(string source, string destination) { AddFile(source, destination, false, null, null, false); }
            public void OpenFile(string fileName) { }
            /// <summary>
            /// The project's files are the destinations noted so far.
            /// </summary>
            public IEnumerable<string> GetFiles() { return Added.Select(a => a.Item2); }
            public IEnumerable<string> GetAllFiles() { return GetFiles(); }
            public string GetProperty(string propertyName, string configName) { return null; }
            public string GetProperty(string propertyName) { return null; }
            public string GetPropertyUnevaluated(string propertyName, string configName) { return null; }
            public string GetPropertyUnevaluated(string propertyName) { return null; }
            public IVsProject3 GetUnderlyingProject() { return null; }
            /// <summary>
            /// The project has a single Debug configuration.
            /// </summary>
            public IEnumerable<string> GetConfigNames() { return new[] { "Debug" }; }
            public string ProjectFolder { get; set; }
            public string Name { get { return "Sketch"; } }
            public string DeviceName { get { return "atmega328p"; } }
            public string ToolchainName { get { return null; } }
            public Language Language { get { return Language.CPP; } }
            public BuildOutputArtifactType ArtifactType { get { return default(BuildOutputArtifactType); } }
            public void RemoveFile(string fileName, bool delete) { }
            public void RemoveFile(string fileName) { }
            public void SetProperty(string name, string value, string configuration = null) { }
            public void SetPropertyForAllConfiguration(string name, string value) { }
            public void SetPropertyForCurrentConfiguration(string name, string value) { }
        }

        [Fact]
        public void Library_headers_and_sources_go_below_the_project_include_and_src_library_folders()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                // A library in the src layout: Servo.h in src, ServoTimers.hpp and Servo.cpp in
                // src/avr, and keywords.txt at its root.
                var servo = Directory.CreateDirectory(Path.Combine(dir, "Servo", "src", "avr")).FullName;
                File.WriteAllText(Path.Combine(dir, "Servo", "src", "Servo.h"), "");
                File.WriteAllText(Path.Combine(servo, "ServoTimers.hpp"), "");
                File.WriteAllText(Path.Combine(servo, "Servo.cpp"), "");
                File.WriteAllText(Path.Combine(dir, "Servo", "keywords.txt"), "");
                var project = new NotingProject();

                // As the library import lays out one library.
                new ArduinoSourceFilesManager(project).Copy(new[]
                {
                    new ArduinoFileCopyInfo(Path.Combine("include", "libraries"), ArduinoFileType.Header, Path.Combine(dir, "Servo"), "Servo"),
                    new ArduinoFileCopyInfo(Path.Combine("src", "libraries"), ArduinoFileType.SourceFile, Path.Combine(dir, "Servo"), "Servo"),
                }).ToList();

                // The destinations are folders, not file names. Servo.h and ServoTimers.hpp give
                // the two include folders, Servo.cpp the src one, and keywords.txt gives none.
                // Ordinal sorting makes the check independent of the order of the adds.
                Assert.Equal(new[]
                {
                    Path.Combine("include", "libraries", "Servo", "src"),
                    Path.Combine("include", "libraries", "Servo", "src", "avr"),
                    Path.Combine("src", "libraries", "Servo", "src", "avr"),
                }, project.Added.Select(a => a.Item2).OrderBy(p => p, StringComparer.Ordinal));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
