namespace ObvaFen.Extensibility.Toolchain
{
    using System;

    /// <summary>
    /// Enumeration of the different types of platforms and toolchains supported. This should remain
    /// strongly typed (i.e. NONE should not really ever be specified as a platform.)
    /// </summary>
    [Flags]
    public enum Platforms
    {
        /// <summary>
        /// Do not use.
        /// </summary>
        NONE = 0,
        /// <summary>
        /// Each platform is one bit, so masks combine: AVR8 | ARM is 5. HasFlag(NONE) is true for
        /// any value, so never test against NONE.
        /// </summary>
        AVR8 = 1 << 0,
        AVR32 = 1 << 1,
        ARM = 1 << 2,
        All = AVR8 | AVR32 | ARM
    }

    /// <summary>
    /// Enumeration of the languages a toolchain can compile.
    /// </summary>
    public enum Language
    {
        None = 0,
        C = 1,
        CPP = 2,
        ASSEMBLY = 3
    }

    /// <summary>
    /// Enumeration of the kinds of artifacts a build can produce.
    /// </summary>
    public enum BuildOutputArtifactType
    {
        /// <summary>
        /// Executable is 0, so default(BuildOutputArtifactType) is Executable, not None.
        /// </summary>
        Executable = 0,
        StaticLibrary = 1,
        None = 2
    }

    /// <summary>
    /// Enumeration of the kinds of dependency files shown in the navigation view.
    /// </summary>
    public enum FileType
    {
        IncludeFile = 0,
        ExternalDependencyFile = 1
    }
}
