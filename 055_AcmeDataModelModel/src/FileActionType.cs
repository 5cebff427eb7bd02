namespace Acme.DataModel.Model
{
    /// <summary>
    /// Contains the action of a given file that is used by the ASF project.
    /// </summary>
    public enum FileActionType
    {
        /// <summary>
        /// Reads as sourcefolder.
        /// Eg: source/nm_periph.c
        /// </summary>
        File,

        /// <summary>
        /// Reads as headerfolder.
        /// eg: startup/include/compiler.h
        /// </summary>
        Include,

        /// <summary>
        /// Reads as symbol define.
        /// eg: __SAMD21G18A__
        /// </summary>
        SymbolDefine
    }
}
