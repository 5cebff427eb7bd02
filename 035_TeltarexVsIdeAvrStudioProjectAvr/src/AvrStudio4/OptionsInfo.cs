namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.AvrStudio4 {
    /// <summary>
    /// One set of per-file compiler options; OptionList is a single string with the options
    /// separated by spaces, not a collection.
    /// </summary>
    public class OptionsInfo
    {
        public string File { get; internal set; }

        /// <summary>
        ///Some of the option Available for a File:
        ///
        ///-std=gnu99
        ///-DF_CPU=14745600UL
        ///-O–s -funsigned-char -funsigned-bitfields -fpack-struct -fshort-enums -Wall -c
        ///-funsigned-char
        ///-funsigned-bitfields
        ///-O-s
        ///-fpack-struct
        ///-fshort-enums
        ///-g2 -Wall -c
        ///-x assembler-with-cpp
        ///-Wa,-gstabs
        ///</summary>
        public string OptionList { get; internal set; }
    }
}
