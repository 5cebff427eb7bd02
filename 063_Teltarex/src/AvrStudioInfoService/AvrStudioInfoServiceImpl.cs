/*
 * Supplies product facts to the rest of the studio. Names and the shell version come from
 * localized package strings, paths come from the running executable and the shell's properties,
 * and the version and build text come from an AvrStudio.ini file beside the executable. Each value
 * is fetched on first read and cached in a field, and the string properties treat an empty cache
 * as unfetched. ProductVersion and BuildInfo share the ini parser, so either one fills the build
 * text for the other. The experimental mode class reads and writes named values in an XML
 * Debug.Mode file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using ObvaFen.Services;

using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.AvrStudioInfoService
{
    internal sealed class StudioInfoServiceImpl : IStudioInfoService, SStudioInfoService
    {
        private const string IRON_PYTHON_LIB_PATH = "IronPython\\Lib";
        private IExperimentalMode _experimentalMode;

        private string _userAppDataPath;
        private string _localAppDataPath;
        private IVsShell2 cachedUIShell2Object;

        /// <summary>
        /// Every string lookup below passes this one locale, so these names always load in that
        /// culture.
        /// </summary>
        private uint cultureLCID = 1033;//This mean English
        private Guid _appLocalizationPackageGuid = new Guid("9ec1c7bf-6b50-41f5-b8d6-a0a992ea5e95");
        private string _companyName;
        private string _productName;
        private Version _version;
        private string _buildInfo;
        private string _displayName;
        private string _isolatedShellVersion;

        #region IStudioInfoService Members
        /// <summary>
        /// The shell is resolved on first use and kept; if the lookup returns null, the next read
        /// tries again.
        /// </summary>
        private IVsShell2 uiShell2
        {
            get
            {
                if (cachedUIShell2Object == null)
                    cachedUIShell2Object = ATServiceProvider.GetService<SVsShell, IVsShell2>();
                return cachedUIShell2Object;
            }
        }

        public string CompanyName
        {
            get
            {
                if (string.IsNullOrEmpty(_companyName))
                {
                    // Loads the resource string with the COMPANYNAME id from the localization
                    // package into the cache field. ProductName, DisplayName and
                    // IsolatedShellVersion follow the same pattern with their own ids.
                    uiShell2.LoadPackageStringWithLCID(ref _appLocalizationPackageGuid, (uint)ProductResourceIds.COMPANYNAME, cultureLCID, out _companyName);
                }
                return _companyName;
            }
        }

        public string ExecutablePath
        {
            get { return Application.ExecutablePath; }
        }

        public string IronPythonLibPath
        {
            get { return Path.Combine(Application.StartupPath, IRON_PYTHON_LIB_PATH); }
        }

        public string LocalUserAppDataPath
        {
            get
            {
                if (string.IsNullOrEmpty(_localAppDataPath))
                {
                    IVsShell vsShell = ATServiceProvider.GetService<SVsShell, IVsShell>();
                    object LocalUserAppDataPath = null;
                    if (vsShell != null)
                        vsShell.GetProperty((int)__VSSPROPID4.VSSPROPID_LocalAppDataDir, out LocalUserAppDataPath);
                    // A missing shell service or property is cached as empty. The IsNullOrEmpty
                    // check above treats empty as unfetched, so the lookup repeats on each read.
                    _localAppDataPath = (LocalUserAppDataPath == null) ? string.Empty : LocalUserAppDataPath.ToString();
                }
                return _localAppDataPath;
            }
        }

        public string ProductName
        {
            get
            {
                if (string.IsNullOrEmpty(_productName))
                {
                    uiShell2.LoadPackageStringWithLCID(ref _appLocalizationPackageGuid, (uint)ProductResourceIds.PRODUCTNAME, cultureLCID, out _productName);
                }
                return _productName;
            }
        }

        public Version ProductVersion
        {
            get
            {
                if (_version == null)
                {
                    // A product version string that is not a valid version makes the Version
                    // constructor throw.
                    _version = new Version(System.Windows.Forms.Application.ProductVersion);
                    int buildNumber;
                    GetBuildInfo(out _buildInfo, out buildNumber);
                    if (_version.Build == 0 && buildNumber > 0)
                    {
                        _version = new Version(_version.Major, _version.Minor, buildNumber, _version.Revision);
                    }
                }
                return _version;
            }
        }

        public string BuildInfo
        {
            get
            {
                // GetBuildInfo always assigns at least an empty string, so this branch runs at
                // most once, and not at all if ProductVersion has already filled the field.
                if (_buildInfo == null)
                {
                    int buildNumber;
                    GetBuildInfo(out _buildInfo, out buildNumber);
                    return _buildInfo;
                }
                return _buildInfo;
            }
        }

        public string StartupPath
        {
            get { return Application.StartupPath; }
        }

        public string UserAppDataPath
        {
            get
            {
                if (string.IsNullOrEmpty(_userAppDataPath))
                {
                    IVsShell vsShell = ATServiceProvider.GetService<SVsShell, IVsShell>();
                    object UserAppDataPath = null;
                    if (vsShell != null)
                        vsShell.GetProperty((int)__VSSPROPID.VSSPROPID_AppDataDir, out UserAppDataPath);
                    _userAppDataPath = (UserAppDataPath == null) ? string.Empty : UserAppDataPath.ToString();
                }

                return _userAppDataPath;
            }
        }

        public IExperimentalMode ExperimentalMode
        {
            get { return (_experimentalMode ?? (_experimentalMode = new AvrExperimentalMode())); }
        }

        public string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(_displayName))
                {
                    uiShell2.LoadPackageStringWithLCID(ref _appLocalizationPackageGuid, (uint)ProductResourceIds.DISPLAYNAME, cultureLCID, out _displayName);
                }
                return _displayName;
            }
        }

        public string IsolatedShellVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_isolatedShellVersion))
                {
                    uiShell2.LoadPackageStringWithLCID(ref _appLocalizationPackageGuid, (uint)ProductResourceIds.ISOLATEDSHELLVERSION, cultureLCID, out _isolatedShellVersion);
                }
                return _isolatedShellVersion;
            }
        }

        #endregion

        /// <summary>
        /// Scans AvrStudio.ini line by line. A line starting with build: sets the number and a line
        /// starting with buildinfo: sets the text, and a later matching line overrides an earlier
        /// one. The two prefixes differ at the sixth character, so no line matches both. A missing
        /// file leaves the outputs at empty and zero.
        /// </summary>
        private static void GetBuildInfo(out string buildInfo, out int buildNumber)
        {
            const string prefixBuild = "build:";
            const string prefixBuildInfo = "buildinfo:";

            buildInfo = string.Empty;
            buildNumber = 0;
            string fileName = Application.StartupPath + "\\AvrStudio.ini";
            if (File.Exists(fileName))
            {
                using (StreamReader sr = File.OpenText(fileName))
                {
                    string s;
                    while ((s = sr.ReadLine()) != null)
                    {
                        if (s.StartsWith(prefixBuild))
                            buildNumber = Int32.Parse(s.Substring(prefixBuild.Length));

                        if (s.StartsWith(prefixBuildInfo))
                            buildInfo = s.Substring(prefixBuildInfo.Length);
                    }
                }

            }
        }
    }    

    /// <summary>
    /// Experimental mode allows developer to manipuate build numbers and dates.
    /// </summary>
    /// <remarks>
    /// File Debug.Mode should have the following format: 
    /// 
    /// <Debug.Mode>
    ///   <BuildNumber>200</BuildNumber>
    ///   <BuildDate>2012.02.23.14.59.00</BuildDate>
    /// </Debug.Mode>
    /// </remarks>
    public class AvrExperimentalMode : IExperimentalMode
    {
        private const string EXPERIMENTAL_MODE_FILENAME = "Debug.Mode";
        private const string XML_ROOT_TAG = "Debug.Mode";

        bool _isEnabled = false;
        public bool IsEnabled
        {
            get
            {
                // Once a read finds the file, the flag stays true even if the file is later
                // deleted. Setting it to false holds only until a read finds the file again.
                _isEnabled = _isEnabled || File.Exists(FilePath);
                return _isEnabled;
            }
            set
            { _isEnabled = value; }
        }

        private string _filePath;
        public string FilePath
        {
            get
            {
                if(string.IsNullOrEmpty(_filePath))
                {
                    _filePath = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, EXPERIMENTAL_MODE_FILENAME);
                }
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }

        public string GetPropertyValue(string property)
        {
            // Reloads the file on every call. Descendants includes the root element itself, and
            // the result is the first descendant with the given name. A missing root or property
            // throws InvalidOperationException.
            return System.Xml.Linq.XDocument.Load(FilePath)
                                            .Descendants(XML_ROOT_TAG)
                                            .Select(x =>  x.Descendants(property).First().Value)
                                            .First();
        }

        public void SetPropertyValue(string property, string value)
        {
            // Changes the value in the XDocument held in memory and saves it back to the file.
            var doc = System.Xml.Linq.XDocument.Load(FilePath);
            var item = doc
                                                .Descendants(XML_ROOT_TAG)
                                                .Select(x => x.Descendants(property).First());

            // Count runs the projection, so a Debug.Mode element without the property throws from
            // First before this check is reached. The check only skips the save when no Debug.Mode
            // element exists.
            if(item.Count() > 0)
            {
                item.First().Value = value;
                doc.Save(FilePath);
            }
        }
    }
}
