namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
    /// <summary>
    /// Fixed placeholders and operators pasted verbatim into generated makefile rules; changing a
    /// value changes every rule that uses it.
    /// </summary>
    public static class MakeFileFlags
    {
        /// <summary>
        /// Flag to know what file is used for hex generation.
        /// </summary>
        public const string HexFlashFilePath = "HEX_FLASH_FILE_PATH";

        /// <summary>
        /// Flag to know what file is used eep generation.
        /// </summary>
        public const string HexEepromFilePath = "HEX_EEPROM_FILE_PATH";

        public const string MapFilePath = "MAP_FILE_PATH";

        public const string LssFilePath = "LSS_FILE_PATH";

        /// <summary>
        /// Flag to know what file is used for output generation.
        /// </summary>
        public const string OutputFileFlag = "-o";

        /// <summary>
        /// Rlease target name.
        /// -o flags always preceed $@ flag
        /// </summary>
        public const string TargetName = "\"$@\" \"$<\"";   // "\"$@\" \"$<\""

        /// <summary>
        /// Flag to know what is the file name need to be replaced.
        /// </summary>
        public const string OutFileReplacement = "$@";

        public const string SourceFileReplacement = "$<";

        /// <summary>
        /// Derives the dependency file from the target, so "src/main.o" gives "src/main.d",
        /// matching DependencyFileExtension.
        /// </summary>
        public const string DependencyFile = "$(@:%.o=%.d)";

        /// <summary>
        /// The same substitution keeps the target, so "src/main.o" stays "src/main.o".
        /// </summary>
        public const string OutputDependencyFile = "$(@:%.o=%.o)";

        public const string DependencyFileExtension = ".d";

        public const string ObjsAsArgs = "$(OBJS_AS_ARGS)";

        public const string UserObjs = "$(USER_OBJS)";

        public const string Libs = "$(LIBS)";

        /// <summary>
        /// Joins two shell commands so the second runs only when the first succeeds; the spaces on
        /// each side are part of the value.
        /// </summary>
        public const string ExecuteOnSuccess = " && ";

        /// <summary>
        /// The second command runs only when the first fails.
        /// </summary>
        public const string ExecuteOnFailure = " || ";

        /// <summary>
        /// The second command runs whatever the first returns.
        /// </summary>
        public const string ExecuteAlways = " & ";

    }
}
