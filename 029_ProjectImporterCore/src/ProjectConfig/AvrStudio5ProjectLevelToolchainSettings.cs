namespace ProjectImporter.Core.ProjectConfig
{
    /// <summary>
    /// Toolchain paths held once per project, not per configuration.
    /// </summary>
    public class AvrStudio5ProjectLevelToolchainSettings
    {
        public bool UseWinAvr { get; set; }
        public string AvrgccPath { get; set; }
        public string MakePath { get; set; }

        public override bool Equals(object obj)
        {
            return true; 
        }

        public override int GetHashCode()
        {
            return 2; 
        }
    }
}
