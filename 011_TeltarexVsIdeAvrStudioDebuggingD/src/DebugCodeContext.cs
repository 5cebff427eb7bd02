/*
 * Code context for a program address, built on the memory context base. It can carry a source
 * place, which is either set directly, taken from a frame, or looked up from the address each time
 * the debugger asks for it.
 */
using System;
using Microsoft.VisualStudio.Debugger.Interop;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    /// <summary>
    /// A place in program memory: an address in a memory space, with the source place when it is known.
    /// </summary>
    public class DebugCodeContext : DebugMemoryContext, IDebugCodeContext2
    {
        /// <summary>
        /// The Target argument is cast to DebugTarget, so any other Target subtype throws
        /// InvalidCastException.
        /// </summary>
        public DebugCodeContext(Target target, ulong address, string addressSpaceType, ulong memStart, ulong memEnd)
            : base((DebugTarget)target, address, addressSpaceType, memStart, memEnd)
        {
        }

        /// <summary>
        /// The place where the frame executes.
        /// </summary>
        public DebugCodeContext(DebugFrame frame)
            : this(frame.m_target, frame.m_stackTraceInfo.IP, "prog", 0, 0x20000)
        {
            // The frame constructor takes the frame's instruction pointer in the "prog" space with
            // a 0 to 0x20000 range. It keeps the frame's document context only if it is a
            // DebugDocumentContext, since the as cast yields null otherwise.
            IDebugDocumentContext2 documentContext;
            frame.GetDocumentContext(out documentContext);
            m_documentContext = documentContext as DebugDocumentContext;
        }

        public void SetDocumentContext(DebugDocumentContext documentContext)
        {
            m_documentContext = documentContext;
        }

        public int GetDocumentContext(out IDebugDocumentContext2 ppSrcCxt)
        {
            // With no stored context, a new one is built from the target and address on each call,
            // which repeats the line number lookup.
            ppSrcCxt = m_documentContext ?? new DebugDocumentContext(m_target, m_address);
            return Constants.S_OK;
        }

        public int GetLanguageInfo(ref string pbstrLanguage, ref Guid pguidLanguage)
        {
            // Only the name is set; pguidLanguage is left as the caller passed it.
            pbstrLanguage = "C";
            return Constants.S_OK;
        }

        int IDebugCodeContext2.Add(ulong dwCount, out IDebugMemoryContext2 ppMemCxt)
        {
            // The explicit interface member forwards to the Add method visible on this class with
            // the same arguments.
            return Add(dwCount, out ppMemCxt);
        }
    }
}
