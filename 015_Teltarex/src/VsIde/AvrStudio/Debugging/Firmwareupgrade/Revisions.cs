/*
 * Pairs a component's firmware revision strings as reported by the tool and as found on disk, and
 * turns each into a Version for comparison.
 */
using System;
using System.Globalization;

namespace Teltarex.VsIde.AvrStudio.Debugging.Firmwareupgrade
{

    class Revisions
    {
        public string OnTool { get; set; }
        public string OnDisk { get; set; }

        public Version VersionOnTool
        {
            get
            {
                return GetVersion(OnTool);
            }
        }
        public Version VersionOnDisk
        {
            get
            {
                return GetVersion(OnDisk);
            }
        }

        private static Version GetVersion(string v)
        {
            Version result;
            if (Version.TryParse(v, out result))
            {
                return result;
            }
            return TryParseVersionParts(v);
        }

        private static Version TryParseVersionParts(string s)
        {
            try
            {
                int major = 0, minor = 0, build = 0, revision = 0;
                var versionparts = s.Split(new string[] {"."}, StringSplitOptions.RemoveEmptyEntries);
                if (versionparts.Length >= 1)
                    major = Int32.Parse(versionparts[0], NumberStyles.HexNumber);
                if (versionparts.Length >= 2)
                    minor = Int32.Parse(versionparts[1], NumberStyles.HexNumber);
                if (versionparts.Length >= 3)
                    build = Int32.Parse(versionparts[2], NumberStyles.HexNumber);
                if (versionparts.Length >= 4)
                    revision = Int32.Parse(versionparts[3], NumberStyles.HexNumber);
                return new Version(major, minor, build, revision);
            }
            catch (Exception)
            {
                return new Version(0, 0);
            };
        }
    }
}
