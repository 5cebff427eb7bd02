/*
 * Holds a project's general settings: device, tool, project name, active configuration, output
 * file, language, configuration names and output details. The ToolName, ProjectName,
 * ActiveConfigName and OutputFile setters reject null or empty strings through ThrowIfNull.
 * DeviceName, Language, OutputType and ObjectFileName accept any value. Equals and GetHashCode
 * compare two instances field by field.
 */
using System;
using System.Collections.Generic;
using ProjectImport.Core.Logging;
using ObvaFen.Utilities;
using Teltarex.VsIde.AvrStudio.Project.Management;

namespace ProjectImporter.Core.ProjectConfig
{
    public class AVRStudio5GeneralSettings
    {
        private string deviceName;
        private string toolName;
        private string projectName;
        private string activeConfigName;

        public IEnumerable<string> ConfigurationNames;
        private string outputFile;

        public string DeviceName
        {
            get
            { return this.deviceName; }

            set
            {
                this.deviceName = value;
            }
        }

        public string ToolName
        {
            get
            { return this.toolName; }

            set
            {
                // The check runs before the assignment, so a rejected value leaves the previous
                // one in place.
                ThrowIfNull(value);
                toolName = value;
            }
        }

        public string ProjectName
        {
            get
            { return this.projectName; }

            set
            {
                ThrowIfNull(value);
                projectName = value;
            }
        }

        public string ActiveConfigName
        {
            get
            { return this.activeConfigName; }

            set
            {
                ThrowIfNull(value);
                activeConfigName = value;
            }
        }

        public string OutputFile
        {
            get
            { return outputFile; }
            set
            {
                ThrowIfNull(value);
                this.outputFile = value;
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so Language has a value even if it is never
        /// set.
        /// </summary>
        private string language = String.Empty;

        public string Language
        {
            get
            { return language; }
            set
            {
                language = value;
            }
        }

        public string OutputType { get; set; }

        public string ObjectFileName { get; set; }

        /// <summary>
        /// string.IsNullOrEmpty covers both null and empty; text made only of whitespace passes.
        /// </summary>
        private static void ThrowIfNull(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(value + " cannot be null or empty.");
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Only instances of this type or a subclass reach the field checks; any other object,
            // null included, yields false.
            if (obj is AVRStudio5GeneralSettings)
            {
                AVRStudio5GeneralSettings other = obj as AVRStudio5GeneralSettings;
                // ConfigurationNames is compared with ==, which compares references for a
                // sequence. Two instances holding separate but equal name lists therefore count as
                // unequal.
                return other.ActiveConfigName == ActiveConfigName &&
                    other.DeviceName == DeviceName &&
                    other.ObjectFileName == ObjectFileName &&
                    other.OutputFile == OutputFile &&
                    other.ProjectName == ProjectName &&
                    other.ToolName == ToolName &&
                    other.ConfigurationNames == ConfigurationNames &&
                    other.Language == Language;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // XORs the hash codes of the same fields Equals compares, so equal instances give
            // equal hashes. Every one of those fields must be non-null when this is called.
            return ActiveConfigName.GetHashCode() ^ DeviceName.GetHashCode() ^ ObjectFileName.GetHashCode() ^ OutputFile.GetHashCode() ^ ProjectName.GetHashCode() ^ ToolName.GetHashCode() ^ ConfigurationNames.GetHashCode() ^ Language.GetHashCode();
        }
    }
}
