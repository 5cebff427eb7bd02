/*
 * Serves the disassembly window as a seekable stream of target instructions keyed by address.
 * Instructions fetched from the target's disassembly proxy are cached in m_locations by address.
 * Seek and Read share one cursor, m_startread: Seek positions it, and Read advances it by each
 * instruction's byte size. Read serves what it can from the cache, asks the target for the rest,
 * and pads any shortfall with placeholder entries. GetCodeContext uses the same cache to map an
 * address back to its source lines, and all cursor moves wrap at 32 bits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using text = System.Diagnostics.Trace;
using Microsoft.VisualStudio.Shell.Interop;
using VSL = Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Debugger.Interop;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    class DebugDisassemblyStream : IDebugDisassemblyStream2
    {
        private readonly DebugTarget m_target;
        public DebugCodeContext m_CodeContext;
        public UInt64 m_maxSize;
        /// <summary>
        /// Cache of converted instructions keyed by address (uCodeLocationId). Entries are only
        /// ever added when absent, so the first data seen for an address is what stays.
        /// </summary>
        private Dictionary<ulong, DisassemblyData> m_locations;
        /// <summary>
        /// Static counter that gives each stream its own myId, which is used only in trace lines to
        /// tell streams apart.
        /// </summary>
        private static Int32 crtNo = 0;
        private Int32 myId;
        private ulong m_size;
        /// <summary>
        /// Cursor shared by Seek, Read and GetCurrentLocation: the next address Read will return.
        /// </summary>
        private ulong m_startread;

        public DebugDisassemblyStream(DebugTarget target)
        {
            myId = crtNo++;
            m_target = target;
            m_locations = new Dictionary<ulong, DisassemblyData>();
        }

        /// <summary>
        /// Starts the cursor at the context's address and sets the reported size to a 32-bit
        /// address space. Until this is called, the cursor is 0 and GetSize reports 0.
        /// </summary>
        public void SetContext(DebugCodeContext pCodeContext)
        {
            m_CodeContext = pCodeContext;
            m_startread = m_CodeContext.GetAddress();
            // 32 bit wide!
            m_maxSize = 0xFFFFFFFF;
        }

        private int ProcessEntry(DisassemblyData da, out DisassemblyData res)
        {
            res = da;
            if (da.dwByteOffset > 0)
            {
                // HACK: When using TCF to emulate MS-API, the document URL must change:
                // Instead of "file:///path/to/file.asm", it 
                // MUST be    "file://file:///path/to/file.asm"
                //
                // This is ONLY relevant for the disassemble window, when referring to the source.
                // When anything else, e.g. stepping, asks for source correlation, this information is NOT used.

                if (da.bstrDocumentUrl != "" && da.bstrDocumentUrl != null)
                {
                    res.bstrDocumentUrl = "file://" + da.bstrDocumentUrl;
                }
            }
            else
            {
                res.bstrDocumentUrl = "file://" + res.bstrDocumentUrl;
            }

            return ((res.bstrCodeBytes.Length + 1) / 3);
        }

        /// <summary>
        /// Finds the instruction just before start, but only when the cache holds a 2-byte
        /// instruction at start - 2 or a 4-byte one at start - 4. It returns -1 otherwise, for
        /// example when the entry at start - 4 is only 2 bytes long.
        /// </summary>
        private long GetPreviousInstructionIfKnown(ulong start)
        {
            if (
                m_locations.ContainsKey(start - 2) &&
                (2 == (m_locations[start - 2].bstrCodeBytes.Length + 1) / 3)
                )
            {
                return (long) (start - 2);
            }

            if (
                m_locations.ContainsKey(start - 4) &&
                (4 == (m_locations[start - 4].bstrCodeBytes.Length + 1) / 3)
                )
            {
                return (long) (start - 4);
            }

            return -1;
        }

        /// <summary>
        /// Fills prgDisassembly starting at the cursor in three passes: cached entries, then target
        /// disassembly, then placeholders. It leaves the cursor after the last entry, so
        /// consecutive Reads continue where the previous one stopped.
        /// </summary>
        public int Read(UInt32 dwInstructions, enum_DISASSEMBLY_STREAM_FIELDS dwFields, out UInt32 pdwInstructionsRead, DisassemblyData[] prgDisassembly)
        {
            text.WriteLine("**DebugDisassemblyStream.Read: id=" + myId + ", fields:" + dwFields.ToString() + ", start read:" + m_startread.ToString("X8") + " count=" + dwInstructions);
            UInt32 outputcount = 0;
            UInt32 inputcount = dwInstructions;

            /* 
                dwFields defines the fields for which to return information. Only the flags specified in this parameter will be present and valid in the array of DisassemblyData values returned from a disassembly stream.
                DSF_ADDRESS – prgDisassembly[].bstrAddress

                DSF_ADDRESSOFFSET – prgDisassembly[].bstrAddressOffset

                DSF_CODEBYTES – prgDisassembly[].bstrCodeBytes

                DSF_OPCODE – prgDisassembly[].bstrOpcode

                DSF_OPERANDS – prgDisassembly[].bstrOperands

                DSF_POSITION – prgDisassembly[].posBeg, prgDisassembly[].posEnd

                DSF_SOURCE – prgDisassembly[].bstrDocumentUrl

                DSF_SYMBOL – prgDisassembly[].bstrSymbol

                DSF_FLAGS – prgDisassembly[].dwFlags

                DSF_ORIGINALCODE – prgDisassembly[].bstrOriginalCode
                 */

            dwFields = dwFields & enum_DISASSEMBLY_STREAM_FIELDS.DSF_ALL;
            string lastfilename = null;

            // When there are already locations filled in for the start of this request
            // we use this to provide a filename for the beginning of the disp -- 
            // files are only mentioned by the simulator until the name changes during the returned disp list.
            long prevInstruction;
            prevInstruction = GetPreviousInstructionIfKnown(m_startread);
            if (prevInstruction >= 0)
            {
                lastfilename = m_locations[(ulong) prevInstruction].bstrDocumentUrl;
            }

            // The cached run stops at the first address not in the cache. Everything from there on
            // is requested from the target in a single call.
            while (inputcount > 0 && m_locations.ContainsKey(m_startread))
            {
                int advance =
                    ProcessEntry(m_locations[m_startread],
                                 out prgDisassembly[outputcount]);

                prgDisassembly[outputcount].dwFields = dwFields;
                lastfilename = m_locations[m_startread].bstrDocumentUrl;

                outputcount++;
                inputcount--;
                m_startread += (ulong) advance;
                // Wraps the cursor to 32 bits: 0xFFFFFFFE plus a 2-byte instruction gives
                // 0x100000000, which masks to 0.
                if (m_startread >= 0x100000000)
                {
                    m_startread &= 0xFFFFFFFF;
                }
            }

            pdwInstructionsRead = outputcount;

            // we need to read
            AvrDisassemblyData[] rs = null;

            // Only do this if really needed, we could return 0 (as reading will still be OK) 
            if (inputcount != 0)
            {
                // Asks only for the count still missing, starting at the first uncached address.
                // New results go into the cache, so later Reads, Seeks and GetCodeContext can use
                // them.
                rs = m_target.DisassemblyProxy.Disassemble(m_target.ProcessesContextid, true, m_startread, (int) inputcount);
            }

            if (rs != null && rs.GetLength(0) > 0)
            {
                for (int i = 0; i < rs.GetLength(0); i++)
                {
                    DisassemblyData r;
                    r = new DisassemblyData();
                    // Each conversion is given the URL of the entry before it, and its own URL is
                    // then passed on to the next one.
                    r = rs[i].GetMicrosoftDisassemblyFields(lastfilename, m_target.Device.Architecture);
                    lastfilename = r.bstrDocumentUrl;
                    if (!m_locations.ContainsKey(r.uCodeLocationId))
                    {
                        m_locations.Add(r.uCodeLocationId, r);
                    }

                    int advance = ProcessEntry(r, out prgDisassembly[outputcount]);
                    prgDisassembly[outputcount].dwFields = dwFields;
                    outputcount++;
                    inputcount--;
                    m_startread += (ulong) advance;
                    if (m_startread >= 0x100000000)
                    {
                        m_startread &= 0xFFFFFFFF;
                    }
                }
            }
            // Provide only unknown instructions (also in memory) if no disasemble information was available

            while (inputcount > 0)
            {
                // Any count the target did not cover is padded with placeholder entries. Each is
                // taken as 2 bytes, has no document, and has an end line of 0; these entries are
                // not cached.
                prgDisassembly[outputcount].dwFields = dwFields;
                prgDisassembly[outputcount].uCodeLocationId = m_startread;
                prgDisassembly[outputcount].bstrAddress = prgDisassembly[outputcount].bstrAddressOffset = m_startread.ToString("X8");
                prgDisassembly[outputcount].bstrCodeBytes = "?? ??";
                prgDisassembly[outputcount].bstrDocumentUrl = null;
                prgDisassembly[outputcount].bstrOpcode = "????";
                prgDisassembly[outputcount].bstrOperands = "stopped reading memory because of errors";
                prgDisassembly[outputcount].bstrSymbol = null;
                prgDisassembly[outputcount].dwByteOffset = 0;
                prgDisassembly[outputcount].posBeg.dwColumn = prgDisassembly[outputcount].posBeg.dwLine = 0;
                prgDisassembly[outputcount].posEnd.dwColumn = 1;
                prgDisassembly[outputcount].posEnd.dwLine = 0;

                outputcount++;
                inputcount--;
                m_startread += 2;
                if (m_startread >= 0x100000000)
                {
                    m_startread &= 0xFFFFFFFF;
                }
            }

            pdwInstructionsRead = dwInstructions;
            // The reported count is the number of entries actually written across all three
            // passes.
            pdwInstructionsRead = outputcount;

            // Only the first returned entry can get DF_DOCUMENTCHANGE, and only if it already
            // carries DF_HASSOURCE.
            if (pdwInstructionsRead > 0 && (prgDisassembly[0].dwFlags & enum_DISASSEMBLY_FLAGS.DF_HASSOURCE) != 0)
            {
                prgDisassembly[0].dwFlags |= enum_DISASSEMBLY_FLAGS.DF_DOCUMENTCHANGE;
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Moves the cursor by a signed number of instructions from a chosen base. Instructions
        /// here are 2 or 4 bytes, so a move is done by disassembling from the base, except for a
        /// single step over a cached instruction.
        /// </summary>
        public int Seek(enum_SEEK_START dwSeekStart, IDebugCodeContext2 pCodeContext, UInt64 uCodeLocationId, Int64 iInstructions)
        {
            UInt64 startpos;
            switch (dwSeekStart)
            {
                case enum_SEEK_START.SEEK_START_BEGIN:
                    text.WriteLine("**DebugDisassemblyStream.Seek:" + myId + "(" + m_startread.ToString("X8") + ",Begin) " + uCodeLocationId.ToString("X8") + " delta " + iInstructions);
                    startpos = 0;
                    break;

                case enum_SEEK_START.SEEK_START_END:
                    // No idea what the max. number is, but unlikely we'll get there!
                    text.WriteLine("**DebugDisassemblyStream.Seek:" + myId + "(" + m_startread.ToString("X8") + ",End) " + uCodeLocationId.ToString("X8") + " delta " + iInstructions);
                    startpos = 0xFFFFFFFFFFFFFFFF;
                    break;

                case enum_SEEK_START.SEEK_START_CURRENT:
                    text.WriteLine("**DebugDisassemblyStream.Seek:" + myId + "(" + m_startread.ToString("X8") + ",Current) " + uCodeLocationId.ToString("X8") + " delta " + iInstructions);
                    startpos = m_startread;
                    break;
                case enum_SEEK_START.SEEK_START_CODECONTEXT:
                    text.WriteLine("**DebugDisassemblyStream.Seek:" + myId + "(" + m_startread.ToString("X8") + ",CodeLocId) fallthru to start_current" + uCodeLocationId.ToString("X8") + " delta " + iInstructions);
                    // pCodeContext must be a DebugCodeContext; any other type makes the as-cast
                    // yield null, and the call throws.
                    startpos = (pCodeContext as DebugCodeContext).GetAddress();
                    break;
                case enum_SEEK_START.SEEK_START_CODELOCID:
                    text.WriteLine("**DebugDisassemblyStream.Seek:" + myId + "(" + m_startread.ToString("X8") + ",CodeLocId) " + uCodeLocationId.ToString("X8") + " delta " + iInstructions);
                    startpos = uCodeLocationId;
                    break;

                default:
                    text.WriteLine("**DebugDisassemblyStream.Seek:" + myId + "(" + m_startread.ToString("X8") + ",-  INVALID - ) " + uCodeLocationId.ToString("X8") + " delta " + iInstructions);
                    throw new ArgumentOutOfRangeException("dwSeekStart");
            }

            // Clamps to address 0 when even 2-byte instructions would step before it: base 4 with
            // -3 instructions gives 4 - 6 = -2, so the cursor becomes 0.
            if ((long)startpos + (iInstructions * 2) < 0)
            {
                m_startread = 0;
                return VSConstants.S_OK;
            }

            if (iInstructions != 0)
            {
                string lastfilename = null;

                if (iInstructions < 0)
                {
                    // A backward seek asks the target for one extra instruction, and the first
                    // returned entry is then left out of the cache.
                    iInstructions--;
                }

                bool skipfirst = false;
                // A one-instruction forward step from a cached address is computed from that
                // instruction's size without asking the target: a 2-byte entry at 0x100 moves the
                // cursor to 0x102.
                if (iInstructions == 1)
                {
                    if (m_locations.ContainsKey(startpos))
                    {
                        m_startread = startpos + (ulong)(((long)(m_locations[startpos].bstrCodeBytes.Length + 1) / 3));
                        return VSConstants.S_OK;
                    }
                }
                AvrDisassemblyData[] rs = m_target.DisassemblyProxy.Disassemble(m_target.ProcessesContextid, true, startpos, (int)iInstructions);
                if (rs == null || rs.Length == 0)
                {
                    // Something went wrong! Or we went out of the requested range.
                    text.WriteLine("**DebugDisassemblyStream.Seek failed since Disassemble command returned NULL");
                    // Returns 1 (the S_FALSE value) and leaves the cursor where it was.
                    return 1;
                }

                if (iInstructions < 0)
                {
                    // Providing a filename for a negative list is somewhat tricky ... as the first returned by the simulator is the LAST one.
                    // The others are "random" as the target it's giving per address is NOT sufficient in MS terms.
                    if (rs.Length != 0)
                    {
                        lastfilename = rs[0].File;
                    }
                    skipfirst = true;
                }
                else
                {
                    // Here we can do it better ...
                    if (m_locations.ContainsKey(startpos - 2))
                    {
                        lastfilename = m_locations[startpos - 2].bstrDocumentUrl;
                    }
                    else if (m_locations.ContainsKey(startpos - 4))
                    {
                        lastfilename = m_locations[startpos - 4].bstrDocumentUrl;
                    }
                }

                // An empty name is normalized to null before it seeds the conversion.
                if (lastfilename == "")
                {
                    lastfilename = null;
                }

                foreach (var r1 in rs)
                {
                    var r = r1.GetMicrosoftDisassemblyFields(lastfilename, m_target.Device.Architecture);
                    lastfilename = r.bstrDocumentUrl;
                    // The skipped first entry of a backward seek is still converted, so its URL
                    // still feeds the next entry's file name.
                    if (!skipfirst)
                    {
                        if (!m_locations.ContainsKey(r.uCodeLocationId))
                        {
                            m_locations.Add(r.uCodeLocationId, r);
                        }
                    }
                    skipfirst = false;
                }

                if (iInstructions < 0)
                {
                    // Fake positive result here as well
                    if (rs.Length != 0)
                    {
                        // As SEEK is before read always ... the real ones follow before the ones returned here.
                        if (rs.Length > 1 && startpos > rs[1].Address)
                        {
                            m_startread = rs[1].Address;
                        }
                        else
                        {
                            m_startread = 0;
                        }
                    }
                }
                else
                {
                    // Make a best guess here ... unless there's any better information!
                    if (rs.Length != 0)
                    {
                        // A forward seek ends just past the last returned instruction: a last
                        // entry at 0x200 with 4 code bytes gives 0x204.
                        m_startread = rs[rs.Length - 1].Address + (ulong)(((long)(rs[rs.Length - 1].Bytes.Length + 1) / 3));
                    }
                }
            }
            else
            {
                // A zero delta just moves the cursor to the base.
                m_startread = startpos;
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// The location ID is the context's address; the same DebugCodeContext precondition as in
        /// Seek applies.
        /// </summary>
        public int GetCodeLocationId(IDebugCodeContext2 pCodeContext, out UInt64 puCodeLocationId)
        {
            puCodeLocationId = (pCodeContext as DebugCodeContext).GetAddress();
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Builds a code context for the address, truncated to 32 bits. A document context is
        /// attached only when the address is cached with a non-zero end line; an uncached address
        /// gets a context with no SetDocumentContext call.
        /// </summary>
        public int GetCodeContext(ulong uCodeLocationId, out IDebugCodeContext2 ppCodeContext)
        {
            DebugCodeContext n =
                 new DebugCodeContext(
                     m_target,
                     (uint) uCodeLocationId,
                     "prog", 0, 0x20000
                     );
            if (m_locations.ContainsKey(uCodeLocationId))
            {
                DisassemblyData r = m_locations[uCodeLocationId];
                if (r.posEnd.dwLine == 0)
                {
                    n.SetDocumentContext(null);
                }
                else
                {
                    TEXT_POSITION startpos;
                    TEXT_POSITION endpos;

                    startpos = r.posBeg;
                    endpos = r.posEnd;

                    // 2 seperate lines take care 
                    long prevInstruction;
                    prevInstruction = GetPreviousInstructionIfKnown(uCodeLocationId);
                    if (prevInstruction >= 0)
                    {
                        startpos = m_locations[(ulong) prevInstruction].posEnd;
                    }
                    else
                    {
                        startpos.dwLine--;
                    }
                    startpos.dwLine++;
                    startpos.dwColumn = 0;

                    n.SetDocumentContext(new DebugDocumentContext(uCodeLocationId, r.bstrDocumentUrl, startpos, endpos, null));
                }
            }
            ppCodeContext = n;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Reports the cursor, which is where the next Read starts.
        /// </summary>
        public int GetCurrentLocation(out ulong puCodeLocationId)
        {
            text.WriteLine("**DebugDisassemblyStream.GetCurrentLocation:" + myId + "(" + m_startread.ToString("X8") + ") " + m_startread.ToString("X8"));
            puCodeLocationId = m_startread;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Wraps any URL in a new DebugDocument. If the constructor throws, the exception is traced
        /// and turned into E_FAIL with a null document.
        /// </summary>
        public int GetDocument(string bstrDocumentUrl, out IDebugDocument2 ppDocument)
        {
            text.WriteLine("**DebugDisassemblyStream.GetDocument:" + myId + "(" + m_startread.ToString("X8") + ") " + bstrDocumentUrl);
            try
            {
                DebugDocument newdoc = new DebugDocument(bstrDocumentUrl);
                ppDocument = newdoc;
                return VSConstants.S_OK;
            }
            catch (Exception e)
            {
                text.WriteLine("**DebugDisassemblyStream.GetDocument:" + myId + "(" + m_startread.ToString("X8") + ") " + bstrDocumentUrl + " FAILED: " + e);
                ppDocument = null;
                return VSConstants.E_FAIL;
            }
        }

        /// <summary>
        /// Writes only pdwScope[0], so the array needs at least one element.
        /// </summary>
        public int GetScope(enum_DISASSEMBLY_STREAM_SCOPE[] pdwScope)
        {
            text.WriteLine("**DebugDisassemblyStream.GetScope:" + myId + "(" + m_startread.ToString("X8") + ") - return DSS_ALL");
            pdwScope[0] = (enum_DISASSEMBLY_STREAM_SCOPE.DSS_ALL);

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Reports m_maxSize, which is 0xFFFFFFFF after SetContext. The trace line shows m_size as
        /// it was before this call sets it.
        /// </summary>
        public int GetSize(out ulong pnSize)
        {
            text.WriteLine("**DebugDisassemblyStream.GetSize:" + myId + "(" + m_startread.ToString("X8") + ") - return " + m_size.ToString());
            pnSize = m_maxSize;
            m_size = 0xFFFFFFFF;
            return VSConstants.S_OK;
        }
    }
}
