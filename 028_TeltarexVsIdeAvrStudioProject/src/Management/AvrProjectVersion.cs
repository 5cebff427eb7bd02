using System;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    /// <summary>
    /// The ProjectVersion of a project file. A file without one (or with text that is no version)
    /// is older than every known version, so the whole upgrade chain applies to it.
    /// </summary>
    public class AvrProjectVersion : IComparable<AvrProjectVersion>
    {
        private readonly Version _version;

        public AvrProjectVersion(string version)
        {
            if (!Version.TryParse(version, out _version))
            {
                _version = new Version(0, 0);
            }
        }

        public static AvrProjectVersion LatestProjectVersion
        {
            get { return new AvrProjectVersion("7.0"); }
        }

        public int CompareTo(AvrProjectVersion other)
        {
            return other == null ? 1 : _version.CompareTo(other._version);
        }

        public override bool Equals(object obj)
        {
            return CompareTo(obj as AvrProjectVersion) == 0;
        }

        public override int GetHashCode()
        {
            return _version.GetHashCode();
        }

        public override string ToString()
        {
            return _version.ToString();
        }

        public static bool operator ==(AvrProjectVersion a, AvrProjectVersion b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(AvrProjectVersion a, AvrProjectVersion b)
        {
            return !(a == b);
        }

        public static bool operator <(AvrProjectVersion a, AvrProjectVersion b)
        {
            return a.CompareTo(b) < 0;
        }

        public static bool operator >(AvrProjectVersion a, AvrProjectVersion b)
        {
            return a.CompareTo(b) > 0;
        }

        public static bool operator <=(AvrProjectVersion a, AvrProjectVersion b)
        {
            return a.CompareTo(b) <= 0;
        }

        public static bool operator >=(AvrProjectVersion a, AvrProjectVersion b)
        {
            return a.CompareTo(b) >= 0;
        }
    }
}
