/*
 * Provides a Visual Studio options page for the make-based builder, holding the make executable
 * path, the shell utilities location and package name, custom paths and two make switches. Default
 * locations come from a shellUtils folder under the directory named by the AVRSTUDIO_EXE_PATH
 * environment variable. Several getters fill an empty backing field from its default on first read
 * and keep it. The page's window is a BuilderOptions control created on demand and bound to this
 * page.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
    /// <summary>
    /// The Guid attribute gives this page the identity declared in GuidList, so the two must stay
    /// in step.
    /// </summary>
    [Guid(GuidList.GuidMakeFileBuilderOptionsPage)]
    public class MakeFileBuilderOptions : DialogPage
    {
        // Default path should point to shell utils location directly under AVRStudio installation path.
        internal string DefaultPackagePath
        {
            get
            {
                // Stays empty when the environment variable is missing or empty, and callers then
                // build paths from an empty base.
                string defaultPackagePath = string.Empty;
                // Get the AVR Studio installation path to get the default build path.
                string avrStudioInstallPath = System.Environment.GetEnvironmentVariable("AVRSTUDIO_EXE_PATH");
                if (!string.IsNullOrEmpty(avrStudioInstallPath))
                {
                    // Appends a backslash only when neither separator ends the path; for example
                    // C:/AVR becomes C:/AVR\, combines to C:/AVR\shellUtils, and the Replace
                    // yields C:\AVR\shellUtils.
                    char finalChar = avrStudioInstallPath[avrStudioInstallPath.Length - 1];
                    if ((finalChar != '\\') && (finalChar != '/'))
                    {
                        avrStudioInstallPath += @"\";
                    }

                    defaultPackagePath = Path.Combine(avrStudioInstallPath, "shellUtils");
                    defaultPackagePath = defaultPackagePath.Replace('/', '\\');
                }

                return (defaultPackagePath);
            }
        }

        /// <summary>
        /// Hidden from the property grid and from designer serialization, so the control itself is
        /// never stored with the settings.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Hidden)]
        protected override IWin32Window Window
        {
            get
            {
                // A new control is built on every read, given this page, pinned to the top-left
                // corner and initialized before it is handed back.
                BuilderOptions configOptions = new BuilderOptions(this);
                configOptions.Location = new Point(0, 0);
                configOptions.Initialize();
                return (configOptions);
            }
        }

        string _fullPathToMakeExecutable = string.Empty;
        public string FullPathToMakeExecutable
        {
            get
            {
                // Null or empty, including after assigning either, falls back to make.exe under
                // the default package path; with no environment variable this leaves just
                // make.exe.
                if (string.IsNullOrEmpty(_fullPathToMakeExecutable))
                {
                    // String Building.
                    // Form the make.exe path using the base shellUtils path and the make.exe at the end of the string.
                    string defaultShellFileFullPath = Path.Combine(DefaultPackagePath, "make.exe");
                    _fullPathToMakeExecutable = defaultShellFileFullPath;
                }
                return _fullPathToMakeExecutable;
            }
            set
            {
                _fullPathToMakeExecutable = value;
            }
        }

        string _shellUtilsPackageName = string.Empty;
        public string ShellUtilsPackageName
        {
            get
            {
                // An empty value resolves to DefaultPackageName, which is then cached like the
                // paths.
                if (string.IsNullOrEmpty(_shellUtilsPackageName))
                {
                    this._shellUtilsPackageName = DefaultPackageName;
                }
                return (_shellUtilsPackageName);
            }
            set
            {
                this._shellUtilsPackageName = value;
            }
        }

        string _shellUtilsPath = string.Empty;
        public string ShellUtilsBasePath
        {
            get
            {
                // Once read, the cached default stays even if the environment variable changes
                // later.
                if (string.IsNullOrEmpty(_shellUtilsPath))
                {
                    _shellUtilsPath = DefaultPackagePath;
                }
                return _shellUtilsPath;
            }
            set
            {
                _shellUtilsPath = value;
            }
        }

        string _customShellUtilsPath = string.Empty;
        public string CustomShellUtilsPath
        {
            get
            {
                // Unlike the values above, custom paths have no fallback and stay empty until set.
                return (_customShellUtilsPath);
            }
            set
            {
                _customShellUtilsPath = value;
            }
        }

        string _customMakeExecutablePath = string.Empty;
        public string CustomMakeExecutablePath
        {
            get
            {
                return (_customMakeExecutablePath);
            }
            set
            {
                _customMakeExecutablePath = value;
            }
        }

        bool _makeParallelExecutionOfBuild = true;
        public bool MakeParallelExecutionOfBuild
        {
            get { return _makeParallelExecutionOfBuild; }
            set { _makeParallelExecutionOfBuild = value; }
        }

        bool _makeOutputSync = true;
        public bool MakeOutputSync
        {
            get { return _makeOutputSync; }
            set { _makeOutputSync = value; }
        }

        internal string DefaultPackageName = "Default";
        internal string CustomPackageName = "Custom";
        internal string InstalledShellPackageNameContentType = "ShellUtilitiesPackageName";
        internal string InstalledShellPackageRelativePathContentType = "ShellUtilitiesRelativePath";
    }
}
