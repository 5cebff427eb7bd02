using AvrProjectManagement.Interfaces;
using ProjectImporter.Core.ProjectConfig;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
    /// <summary>
    /// ProjectLevelToolchainSettingsConverter converts project level toolchain settings for AS4 project to AS5 project.
    /// </summary>
    public class ProjectLevelToolchainSettingsConverter : IConverter<AvrStudio5ProjectLevelToolchainSettings>
    {
        /// <summary>
        /// Indicates whether project uses WinAvr.
        /// </summary>
        public bool UseWinAvr
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or set path for Avr GCC.
        /// </summary>
        public string AvrgccPath
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the path for make file.
        /// </summary>
        public string MakePath
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor of project level toolchain setting converter.
        /// </summary>
        public ProjectLevelToolchainSettingsConverter(bool useWinAvr, string avrgccPath, string makePath)
        {
            this.UseWinAvr = useWinAvr;
            this.AvrgccPath = avrgccPath;
            this.MakePath = makePath;
        }

        /// <summary>
        /// Conversion function to convert project level toolchain settings of AS4 project to AS5 project.
        /// </summary>
        /// <returns> Project level toolchain setting for AS5 project.</returns>
        public AvrStudio5ProjectLevelToolchainSettings Convert()
        {
            // The values are copied as given. Paths are not checked or resolved here.
            return new AvrStudio5ProjectLevelToolchainSettings()
            {
                UseWinAvr = this.UseWinAvr,
                AvrgccPath = this.AvrgccPath,
                MakePath = this.MakePath
            };
        }
    }
}
