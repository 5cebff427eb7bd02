using System.Collections.Generic;
using ObvaFen.Services.Device;

namespace ObvaFen.Services.Pack
{
    /// <summary>
    /// A device of an installed pack: its name, its device file, its summary and the types of the
    /// tools that support it.
    /// </summary>
    public class PackDeviceInfo
    {
        public PackDeviceInfo(string name, string xmlPath, IDeviceSummary summary, IEnumerable<string> supportedTools)
        {
            Name = name;
            XmlPath = xmlPath;
            Summary = summary;
            SupportedTools = supportedTools;
        }

        public string Name { get; private set; }

        public string XmlPath { get; private set; }

        public IDeviceSummary Summary { get; private set; }

        public IEnumerable<string> SupportedTools { get; private set; }
    }

    /// <summary>
    /// A pack and its releases.
    /// </summary>
    public class PackInfo
    {
        public PackInfo(string name, string latestVersionOnWeb, List<ReleaseInfo> releases)
        {
            Name = name;
            LatestVersionOnWeb = latestVersionOnWeb;
            Releases = releases;
        }

        public string Name { get; private set; }

        public string LatestVersionOnWeb { get; private set; }

        public List<ReleaseInfo> Releases { get; private set; }
    }

    /// <summary>
    /// One release of a pack and whether it is installed.
    /// </summary>
    public class ReleaseInfo
    {
        public ReleaseInfo(string version, string installStatus)
        {
            Version = version;
            InstallStatus = installStatus;
        }

        public string Version { get; private set; }

        public string InstallStatus { get; private set; }
    }

    /// <summary>
    /// The packs that have updates, and the new packs, on the web.
    /// </summary>
    public class PackUpdateInfo
    {
        public PackUpdateInfo(List<string> packUpdatesAvailable, List<string> newPacksAvailable)
        {
            PackUpdatesAvailable = packUpdatesAvailable;
            NewPacksAvailable = newPacksAvailable;
        }

        public List<string> PackUpdatesAvailable { get; private set; }

        public List<string> NewPacksAvailable { get; private set; }
    }
}
