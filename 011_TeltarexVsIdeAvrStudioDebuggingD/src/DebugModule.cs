/*
 * Presents one object file to the debugger as a module of a DebugProgram. GetInfo answers each
 * requested field from the file's name, path and creation time, or from fixed values. It then
 * reports the requested fields, limited to MIF_ALLFIELDS, as valid.
 */
using Microsoft.VisualStudio.Debugger.Interop;
using System;
using System.Diagnostics;
using System.IO;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public class DebugModule : Microsoft.VisualStudio.Debugger.Interop.IDebugModule2
    {
        private const int S_OK = 0;

        private DebugProgram _program;
        /// <summary>
        /// Object file whose name, path and creation time feed GetInfo.
        /// </summary>
        private FileInfo _objectFile;

        public DebugModule(DebugProgram program, FileInfo ojbectFile)
        {
            Trace.WriteLine("**DebugModule.DebugModule()");
            _program = program;
            _objectFile = ojbectFile;
        }

        ~DebugModule()
        {
            // The finalizer only writes a trace line.
            Trace.WriteLine("**DebugModule.~DebugModule()");
        }

        #region IDebugModule2 Members

        int IDebugModule2.GetInfo(enum_MODULE_INFO_FIELDS dwFields, MODULE_INFO[] pinfo)
        {
            Trace.WriteLine("**DebugModule.GetInfo(" + dwFields.ToString() + ")");
            if ((dwFields & enum_MODULE_INFO_FIELDS.MIF_NONE) > 0)
            {
                return S_OK;
            }

            if ((dwFields & enum_MODULE_INFO_FIELDS.MIF_NAME) > 0)
            {
                // The name is the bare file name; URL and symbol location use the full path from
                // ToString.
                pinfo[0].m_bstrName = _objectFile.Name;
            }

            if ((dwFields & enum_MODULE_INFO_FIELDS.MIF_URL) > 0)
            {
                pinfo[0].m_bstrUrl = _objectFile.ToString();
            }

            if ((dwFields & enum_MODULE_INFO_FIELDS.MIF_LOADADDRESS) > 0)
            {
                // Load address, preferred address, size and load order are all reported as 0.
                pinfo[0].m_addrLoadAddress = 0;
            }

            if ((dwFields & enum_MODULE_INFO_FIELDS.MIF_PREFERREDADDRESS) > 0)
            {
                pinfo[0].m_addrPreferredLoadAddress = 0;
            }

            if ((dwFields & enum_MODULE_INFO_FIELDS.MIF_SIZE) > 0)
            {
                pinfo[0].m_dwSize = 0;
            }

            if ((dwFields & enum_MODULE_INFO_FIELDS.MIF_LOADORDER) > 0)
            {
                pinfo[0].m_dwLoadOrder = 0;
            }

            if ((dwFields & enum_MODULE_INFO_FIELDS.MIF_URLSYMBOLLOCATION) > 0)
            {
                pinfo[0].m_bstrUrlSymbolLocation = _objectFile.ToString();
            }
            

            if ((dwFields & enum_MODULE_INFO_FIELDS.MIF_FLAGS) > 0)
            {
                pinfo[0].m_dwModuleFlags = enum_MODULE_FLAGS.MODULE_FLAG_UNOPTIMIZED;
            }

            if ((dwFields & enum_MODULE_INFO_FIELDS.MIF_VERSION) > 0)
            {
                pinfo[0].m_bstrVersion = "1";
            }

            if ((dwFields & enum_MODULE_INFO_FIELDS.MIF_DEBUGMESSAGE) > 0)
            {
                // A fixed message text, whatever the state of the file.
                pinfo[0].m_bstrDebugMessage = "Symbols cannot be loaded.";
            }

            if ((dwFields & enum_MODULE_INFO_FIELDS.MIF_TIMESTAMP) > 0)
            {
                // FILETIME splits the 64-bit UTC value into halves: 0x01D2345678ABCDEF gives high
                // 0x01D23456 and low 0x78ABCDEF.
                long fileTime = _objectFile.CreationTime.ToFileTimeUtc();
                pinfo[0].m_TimeStamp.dwHighDateTime = (uint)(fileTime >> 32);
                pinfo[0].m_TimeStamp.dwLowDateTime = (uint)(fileTime & 0xFFFFFFFF);
            }

            // Valid fields are the requested ones within MIF_ALLFIELDS, including those filled
            // with fixed values.
            pinfo[0].dwValidFields = dwFields & enum_MODULE_INFO_FIELDS.MIF_ALLFIELDS;

            return S_OK;
        }

        /// <summary>
        /// Method unused in current VS implementation
        /// </summary>
        /// <param name="pszUrlToSymbols"></param>
        /// <param name="pbstrDebugMessage"></param>
        /// <returns></returns>
        int IDebugModule2.ReloadSymbols_Deprecated(string pszUrlToSymbols, out string pbstrDebugMessage)
        {
            Trace.WriteLine("**DebugModule.ReloadSymbols_Deprecated()");
            throw new NotImplementedException();
        }

        #endregion
    }
}
