/*
 * Describes one address in a named memory space of the target, with region bounds of 64K, 16M or
 * 4G chosen from the largest address given. The debugger uses it to format addresses and to map
 * them to source files and functions through the target's line-number proxy. It also steps
 * addresses forward or back with wraparound inside the region, and compares contexts of the same
 * target. Add and Subtract return DebugCodeContext objects with the same memory type and bounds.
 * DebugMemoryBytes reads m_address, m_start and m_end directly to bound its reads.
 */
using Microsoft.VisualStudio.Debugger.Interop;
using System;
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public class DebugMemoryContext : IDebugMemoryContext2
    {
        private const int S_OK = 0;
        private const int S_FALSE = 1;
        /// <summary>
        /// HRESULT returned by Compare for comparison kinds it does not handle.
        /// </summary>
        private const int E_NOTIMPL = unchecked((int)0x80004001);

        /// <summary>
        /// Public so DebugMemoryBytes.ReadAt can read the address and the region bounds directly.
        /// </summary>
        public ulong m_address;
        public ulong m_start;
        public ulong m_end;
        protected DebugTarget m_target;
        protected string m_addressSpaceType;
        /// <summary>
        /// Set only for avr8 architectures; when null, address strings leave out the memory type.
        /// </summary>
        private string m_addressSpaceTypeDisplayName;
        /// <summary>
        /// When set, GetInfo takes the file and function from it instead of mapping the address.
        /// </summary>
        public DebugDocumentContext m_documentContext;

        /// <summary>
        /// Shared by all instances; each new context takes the next number.
        /// </summary>
        static int debugInstanceNo = 0;
        int instanceNo;

        public DebugMemoryContext(DebugTarget target, UInt64 adr, string addressSpaceType, ulong memStart, ulong memEnd)
        {
            instanceNo = debugInstanceNo++;
            m_target = target;
            m_address = adr;
            m_addressSpaceType = addressSpaceType;
            // Lowercasing makes the match case-insensitive, so "AVR8..." counts too.
            if ( target.Device.Architecture.ToLower().StartsWith("avr8"))
            {
                m_addressSpaceTypeDisplayName = addressSpaceType;
            }
            else
            {
                m_addressSpaceTypeDisplayName = null;
            }

            // The region starts at 0 and the end is rounded up to 2^16, 2^24 or 2^32: memEnd
            // 0x8000 gives 0x10000, 0x20000 gives 0x1000000, and anything above 0x1000000 gives
            // 0x100000000.
            m_start = 0;
            m_end = memEnd;
            if (m_end <= (1UL << 16))
            {
                m_end = (1UL << 16);
            }
            else if( m_end <= (1UL << 24))
            {
                m_end = (1UL << 24);
            }
            else
            {
                m_end = (1UL << 32);
            }
        }

        #region IDebugMemoryContext2
        public UInt64 GetAddress()
        {
            return this.m_address;
        }

        public int GetName(out string pbstrName)
        {
            pbstrName = "memory context [0x" + m_address.ToString("X") + "," + m_addressSpaceType + "]";
            return S_OK;
        }

        public string getMemType()
        {
            return m_addressSpaceType;
        }

        public virtual int GetInfo(enum_CONTEXT_INFO_FIELDS dwFields, CONTEXT_INFO[] pinfo)
        {
            // Flags are cleared first and then set only for fields actually filled, so the caller
            // can tell which strings are valid.
            pinfo[0].dwFields = 0;
            // Digit count follows region size, X4 for 64K, X6 for 16M and X8 otherwise, so 0x1A in
            // a 64K region shows as 0x001A.
            string formatStr = "X8";
            List<CodeLocation> locations = null;
            if (m_end <= (1UL << 16))
            {
                formatStr = "X4";
            }
            else if (m_end <= (1UL << 24))
            {
                formatStr = "X6";
            }

            if ((dwFields & (enum_CONTEXT_INFO_FIELDS.CIF_MODULEURL | enum_CONTEXT_INFO_FIELDS.CIF_FUNCTION | enum_CONTEXT_INFO_FIELDS.CIF_FUNCTIONOFFSET)) != 0)
            {
                if (m_documentContext != null)
                {
                    if ((dwFields & enum_CONTEXT_INFO_FIELDS.CIF_MODULEURL) != 0)
                    {
                        pinfo[0].bstrModuleUrl = m_documentContext.m_filePath;
                        pinfo[0].dwFields |= enum_CONTEXT_INFO_FIELDS.CIF_MODULEURL;
                    }
                    if ((dwFields & enum_CONTEXT_INFO_FIELDS.CIF_FUNCTION) != 0 && m_documentContext.m_function != null)
                    {
                        pinfo[0].bstrFunction = m_documentContext.m_function;
                        pinfo[0].dwFields |= enum_CONTEXT_INFO_FIELDS.CIF_FUNCTION;
                    }
                }
                else
                {
                    // Map from address to location in source code
                    m_target.LineNumbersProxy.MapAddressToSourceCode(m_target.ProcessesContextid,
                        m_address, m_address + 2, out locations);
                    // Without a document context, the range m_address to m_address + 2 is mapped
                    // to source and only the first location is used; with no locations, both
                    // fields stay unset.
                    if ((dwFields & enum_CONTEXT_INFO_FIELDS.CIF_MODULEURL) != 0 && locations.Count > 0)
                    {
                        pinfo[0].bstrModuleUrl = locations[0].File;
                        pinfo[0].dwFields |= enum_CONTEXT_INFO_FIELDS.CIF_MODULEURL;
                    }
                    if ((dwFields & enum_CONTEXT_INFO_FIELDS.CIF_FUNCTION) != 0 && locations.Count > 0)
                    {
                        pinfo[0].bstrFunction = locations[0].Function;
                        pinfo[0].dwFields |= enum_CONTEXT_INFO_FIELDS.CIF_FUNCTION;
                    }
                }
            }

            if ((dwFields & enum_CONTEXT_INFO_FIELDS.CIF_ADDRESS) != 0)
            {
                // Hex address, followed by a comma and the memory type name when one is set for
                // display.
                pinfo[0].bstrAddress = "0x" + m_address.ToString(formatStr);

                if (!string.IsNullOrEmpty(m_addressSpaceTypeDisplayName))
                {
                    pinfo[0].bstrAddress += "," + m_addressSpaceTypeDisplayName;

                }
                pinfo[0].dwFields |= enum_CONTEXT_INFO_FIELDS.CIF_ADDRESS;
            }

            if ((dwFields & enum_CONTEXT_INFO_FIELDS.CIF_ADDRESSOFFSET) != 0)
            {
                if (!string.IsNullOrEmpty(m_addressSpaceTypeDisplayName))
                {
                    // The offset form puts the memory type name first, with a space before the hex
                    // address.
                    pinfo[0].bstrAddressOffset = m_addressSpaceTypeDisplayName + " ";
                }
                pinfo[0].bstrAddressOffset += "0x" + m_address.ToString(formatStr);
                pinfo[0].dwFields |= enum_CONTEXT_INFO_FIELDS.CIF_ADDRESSOFFSET;
            }

            if ((dwFields & enum_CONTEXT_INFO_FIELDS.CIF_ADDRESSABSOLUTE) != 0)
            {
                pinfo[0].bstrAddressAbsolute = "0x" + m_address.ToString(formatStr);
                pinfo[0].dwFields |= enum_CONTEXT_INFO_FIELDS.CIF_ADDRESSABSOLUTE;
            }
            return S_OK;
        }

        public int Add(UInt64 dwCount0, out IDebugMemoryContext2 ppMemCxt)
        {
            UInt64 offset = dwCount0;
            // Plain sum before range checks; the region size memSpace drives the wrap below.
            UInt64 n = offset + m_address;
            UInt64 memSpace = (ulong)m_end - (ulong)m_start; //memory separation
            //Check for overflow
            if (UInt64.MaxValue - m_address < offset)
            {
                // Clamping to MaxValue forces the wrap branch, since m_end is at most 2^32.
                n = UInt64.MaxValue;
            }
            // Results at or past m_end wrap to the start: 0xFFF0 plus 0x20 in region 0..0x10000
            // runs 0x10 past the end, so n is 0x10; offsets larger than the region are reduced
            // modulo its size.
            if (n >= m_end)
            {
                //Make result fall onto memory boundaries
                offset -= ((UInt64)m_end - (UInt64)m_address);
                offset %= memSpace;
                n = m_start + offset;
            }

            // The result is a DebugCodeContext with this context's memory type and bounds.
            ppMemCxt = new DebugCodeContext(m_target, n, m_addressSpaceType, m_start, m_end);

            return S_OK;
        }

        public int Subtract(UInt64 dwCount0, out IDebugMemoryContext2 ppMemCxt)
        {
            UInt64 offset = dwCount0;
            // Unsigned subtraction would wrap when offset exceeds the address, so n is reset to 0
            // just below in that case.
            UInt64 n = m_address - offset;
            UInt64 memSpace = (ulong)m_end - (ulong)m_start; //memory separation
            if (m_address < offset)
            {
                n = 0;
            }
            // Reaching m_start exactly gives m_start: address 4 minus 4 yields 0.
            if (n <= m_start)
            {
                //Make result fall onto memory boundaries
                offset -= (UInt64)(m_address - m_start);
                offset %= memSpace;
                // Going below the start wraps back from m_end: 0x10 minus 0x20 runs 0x10 past the
                // start, so n is 0x10000 - 0x10 = 0xFFF0; a remainder of 0 lands on m_start.
                n = offset == 0 ? m_start : m_end - offset;
            }

            ppMemCxt = new DebugCodeContext(m_target, n, this.m_addressSpaceType, this.m_start, this.m_end);
            return S_OK;
        }

        public int Compare(enum_CONTEXT_COMPARE ContextCompare, IDebugMemoryContext2[] compareToItems, uint compareToLength, out uint foundIndex)
        {
            // Stays UInt32.MaxValue when nothing matches.
            foundIndex = UInt32.MaxValue;

            try
            {
                for (uint i = 0; i < compareToLength; i++)
                {
                    // Items that are not DebugMemoryContext objects, or that belong to another
                    // target, are skipped.
                    DebugMemoryContext C = compareToItems[i] as DebugMemoryContext;
                    if (C != null && this.m_target == C.m_target)
                    {
                        bool match;

                        switch (ContextCompare)
                        {
                            case enum_CONTEXT_COMPARE.CONTEXT_EQUAL:
                                match = (this.m_address == C.m_address);
                                break;
                            case enum_CONTEXT_COMPARE.CONTEXT_LESS_THAN:
                                match = (this.m_address < C.m_address);
                                break;
                            case enum_CONTEXT_COMPARE.CONTEXT_GREATER_THAN:
                                match = (this.m_address > C.m_address);
                                break;
                            case enum_CONTEXT_COMPARE.CONTEXT_LESS_THAN_OR_EQUAL:
                                match = (this.m_address <= C.m_address);
                                break;
                            case enum_CONTEXT_COMPARE.CONTEXT_GREATER_THAN_OR_EQUAL:
                                match = (this.m_address >= C.m_address);
                                break;
                            // Same scope and, below, same process match every eligible item, so
                            // the first one is returned.
                            case enum_CONTEXT_COMPARE.CONTEXT_SAME_SCOPE:
                                match = true;
                                break;
                            case enum_CONTEXT_COMPARE.CONTEXT_SAME_FUNCTION:
                                // While the active window's caption is "Disassembly", any address
                                // counts as the same function.
                                if (PythonScript.dte != null && PythonScript.dte.ActiveWindow.Caption == "Disassembly")
                                {
                                    match = true;
                                }
                                else
                                {
                                    List<CodeLocation> current_c;
                                    List<CodeLocation> incoming_c;
                                    this.m_target.LineNumbersProxy.MapAddressToSourceCode(this.m_target.ProcessesContextid, this.m_address, this.m_address + 2, out current_c);
                                    this.m_target.LineNumbersProxy.MapAddressToSourceCode(this.m_target.ProcessesContextid, C.m_address, C.m_address + 2, out incoming_c);
                                    // An address with no source location counts as a match;
                                    // otherwise the function names of the first mapped locations
                                    // must be equal.
                                    match = current_c.Count == 0 || incoming_c.Count == 0;
                                    if (current_c.Count > 0 && incoming_c.Count > 0)
                                        match = (current_c[0].Function == incoming_c[0].Function);
                                }
                                break;
                            case enum_CONTEXT_COMPARE.CONTEXT_SAME_MODULE:
                                // Same module is decided by address equality, as CONTEXT_EQUAL is.
                                match = (this.m_address == C.m_address);
                                break;
                            case enum_CONTEXT_COMPARE.CONTEXT_SAME_PROCESS:
                                match = true;
                                break;

                            default:
                                // An unhandled comparison kind returns E_NOTIMPL as soon as the
                                // first eligible item is reached.
                                return E_NOTIMPL;
                        }
                        if (match)
                        {
                            // Returns at the first match, so earlier items take precedence.
                            foundIndex = i;
                            return S_OK;
                        }
                    }
                }
                return S_FALSE;
            }
            catch (Exception)
            {
                // Any exception is reported as -2.
                return -2;
            }
        }

        #endregion
    }
}
