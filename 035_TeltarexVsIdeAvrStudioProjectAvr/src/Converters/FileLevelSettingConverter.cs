/*
 * Turns each per-file option entry of an AS4 GCC configuration into a file option of the AS5
 * file-level settings, keeping the file name and the option text. For files with the .S extension,
 * matched case-insensitively, debug levels -g1 to -g3 are reduced to plain -g; for example "-O2
 * -g3" becomes "-O2 -g".
 */
using AvrProjectManagement.Interfaces;
using Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4;
using ProjectImporter.Core.ProjectConfig;
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
    public class FileLevelSettingConverter: IConverter<AVRStudio5FileLevelSettings>
    {
        private AvrStudio4GccProjectConfigProperties gccProjectProperties;

        public FileLevelSettingConverter(AvrStudio4GccProjectConfigProperties gccProjectProperties)
        {
            this.gccProjectProperties = gccProjectProperties;
        }

        public AVRStudio5FileLevelSettings Convert()
        {
            AVRStudio5FileLevelSettings avrStudio5FileLevelSettings = new AVRStudio5FileLevelSettings();

            //Convert build options in AS4 gcc supporting project file to NotifyCollection of FileOption type
            foreach (OptionsInfo option in gccProjectProperties.OptionList)
            {
                String extn = Path.GetExtension(option.File);
                if (extn != null && extn.Equals(".S", StringComparison.OrdinalIgnoreCase))
                {
                    //remove g1,g2,g3 option and append only g option for assembly files)
                    Regex rExp = new Regex("-g[1-3]");
                    // The rewritten text is stored back into the OptionsInfo, so the
                    // configuration's own option list changes as well as the output.
                    option.OptionList = rExp.Replace(option.OptionList, "-g");
                }
                avrStudio5FileLevelSettings.fileOptions.Add(new FileOption() { FileName = option.File, CompilerOption = option.OptionList });
            }
            return avrStudio5FileLevelSettings;
        }
    }
}
