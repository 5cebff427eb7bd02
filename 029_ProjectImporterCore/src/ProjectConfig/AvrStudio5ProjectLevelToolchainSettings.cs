/*
 * Project-wide toolchain choices, with value equality over all three properties.
 */
namespace ProjectImporter.Core.ProjectConfig
{
    public class AvrStudio5ProjectLevelToolchainSettings
    {
        public bool UseWinAvr { get; set; }
        public string AvrgccPath { get; set; }
        public string MakePath { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as AvrStudio5ProjectLevelToolchainSettings;
            return other != null && UseWinAvr == other.UseWinAvr && AvrgccPath == other.AvrgccPath && MakePath == other.MakePath;
        }

        public override int GetHashCode()
        {
            // Null paths hash as empty strings, and the two multipliers keep the AvrgccPath and
            // MakePath terms from cancelling out when the paths are equal.
            unchecked { return (UseWinAvr ? 1 : 0) ^ ((AvrgccPath ?? "").GetHashCode() * 31) ^ ((MakePath ?? "").GetHashCode() * 17); }
        }
    }
}
