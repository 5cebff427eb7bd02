/*
 * Gives the COM result codes the engine returns, under several class names that all alias the same
 * values. It also gives two enums with one member each, and static extension members that let code
 * write alternate names on the debugger interop enums.
 */
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    /// <summary>
    /// The result codes the engine answers the debugger with.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Standard COM HRESULTs: S_OK 0 and S_FALSE 1 are successes, the two E_ values are
        /// failures.
        /// </summary>
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        /// <summary>
        /// The unchecked cast is needed because the hex literal is larger than int.MaxValue; it
        /// yields a negative int.
        /// </summary>
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_FAIL = unchecked((int)0x80004005);
    }

    public static class DebugEngineConstants
    {
        /// <summary>
        /// These classes only alias the values in Constants, so each code is defined in one place.
        /// </summary>
        public const int S_OK = Constants.S_OK;
        public const int E_FAIL = Constants.E_FAIL;
    }

    public static class AD7Constants
    {
        public const int E_NOTIMPL = Constants.E_NOTIMPL;
    }

    internal static class NativeMethods
    {
        public const int S_OK = Constants.S_OK;
        public const int S_FALSE = Constants.S_FALSE;
        public const int E_FAIL = Constants.E_FAIL;
    }

    /// <summary>
    /// The breakpoint kinds the back end knows.
    /// </summary>
    public enum enum_BP_TYPE_FLAGS
    {
        DataBreakpoint = 2
    }

    /// <summary>
    /// The accesses that stop at a data breakpoint.
    /// </summary>
    public enum enum_BP_ACCESS_MODE_FLAGS
    {
        DBGRemote_WatchpointAccessReadWrite = 3
    }

    /// <summary>
    /// The engine's names for fields of the debugger's structures.
    /// </summary>
    internal static class InteropNames
    {
        /// <summary>
        /// C# extension blocks add static properties to the interop enum types, so a name such as
        /// enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_NAME resolves to the interop member.
        /// </summary>
        extension(enum_DEBUGPROP_INFO_FLAGS)
        {
            public static enum_DEBUGPROP_INFO_FLAGS PROP_INFO_FULLNAME => enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME;
            public static enum_DEBUGPROP_INFO_FLAGS PROP_INFO_NAME => enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME;
            public static enum_DEBUGPROP_INFO_FLAGS PROP_INFO_TYPE => enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE;
            public static enum_DEBUGPROP_INFO_FLAGS PROP_INFO_VALUE => enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE;
            public static enum_DEBUGPROP_INFO_FLAGS PROP_INFO_ATTRIB => enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB;
            public static enum_DEBUGPROP_INFO_FLAGS PROP_INFO_PROP => enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP;
            // The DBGPROP_ names give the same members as the PROP_INFO_ names above; both
            // spellings compile.
            public static enum_DEBUGPROP_INFO_FLAGS DBGPROP_INFO_FULLNAME => enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME;
            public static enum_DEBUGPROP_INFO_FLAGS DBGPROP_INFO_NAME => enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME;
            public static enum_DEBUGPROP_INFO_FLAGS DBGPROP_INFO_TYPE => enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE;
            public static enum_DEBUGPROP_INFO_FLAGS DBGPROP_INFO_VALUE => enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE;
        }

        extension(enum_BPERESI_FIELDS)
        {
            public static enum_BPERESI_FIELDS BPERESI_MSG => enum_BPERESI_FIELDS.BPERESI_MESSAGE;
        }

        extension(enum_BPRESI_FIELDS)
        {
            // Zero, meaning no flags set.
            public static enum_BPRESI_FIELDS BPRESI_NONE => 0;
        }

        extension(enum_PENDING_BP_STATE_FLAGS)
        {
            public static enum_PENDING_BP_STATE_FLAGS PSF_NONE => 0;
        }

        extension(enum_MODULE_INFO_FIELDS)
        {
            // Maps this spelling onto the member as the interop assembly spells it.
            public static enum_MODULE_INFO_FIELDS MIF_PREFERREDADDRESS => enum_MODULE_INFO_FIELDS.MIF_PREFFEREDADDRESS;
        }
    }
}
