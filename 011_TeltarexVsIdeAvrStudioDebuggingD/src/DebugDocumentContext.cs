/*
 * Source side of the debug engine. DebugDocumentContext maps a program address to a file, a
 * function and a 0-based line range, using the target's line number lookup or values given
 * directly. DebugDocument only names a file. DebugExpressionContext hands expression text for a
 * thread and frame to a new DebugExpression.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    /// <summary>
    /// A place in a source file (lines are 0-based) for a program address; without a file the debugger shows the disassembly.
    /// </summary>
    public class DebugDocumentContext : IDebugDocumentContext2
    {
        public ulong m_address;
        public string m_filePath;
        public string m_function;
        private TEXT_POSITION m_start;
        private TEXT_POSITION m_end;

        public DebugDocumentContext(ulong address, string filePath, TEXT_POSITION start, TEXT_POSITION end, string function)
        {
            m_address = address;
            m_filePath = filePath;
            m_start = start;
            m_end = end;
            m_function = function;
        }

        /// <summary>
        /// The source place of an address, as the target's line numbers give it.
        /// </summary>
        public DebugDocumentContext(DebugTarget target, ulong address)
        {
            m_address = address;
            List<CodeLocation> locations;
            // The lookup covers the single address from itself to itself. It needs a target, a
            // successful call and at least one location; otherwise the file and function stay null
            // and the range stays zero.
            if (target != null && target.LineNumbersProxy.MapAddressToSourceCode(target.ProcessesContextid, address, address, out locations) && locations.Count > 0)
            {
                // Only the first location is used when the lookup returns several.
                m_filePath = locations[0].File;
                m_function = locations[0].Function;
                // Target lines are 1-based and the debugger's are 0-based, so SLine 12 becomes 11;
                // a line of 0 or less is clamped to 0 before the uint cast.
                m_start.dwLine = (uint)Math.Max(0, locations[0].SLine - 1);
                m_end.dwLine = (uint)Math.Max(0, locations[0].ELine - 1);
                // The start column stays 0 and the end column is fixed at 512, so the range spans
                // whole lines up to that column.
                m_end.dwColumn = 512;
            }
        }

        public int GetDocument(out IDebugDocument2 ppDocument)
        {
            // With a null or empty path there is no document and S_FALSE is returned.
            ppDocument = string.IsNullOrEmpty(m_filePath) ? null : new DebugDocument(m_filePath);
            return ppDocument == null ? Constants.S_FALSE : Constants.S_OK;
        }

        public int GetName(enum_GETNAME_TYPE gnType, out string pbstrFileName)
        {
            // The same path is returned for every gnType, null when no file was found.
            pbstrFileName = m_filePath;
            return Constants.S_OK;
        }

        public int EnumCodeContexts(out IEnumDebugCodeContexts2 ppEnumCodeCxts)
        {
            ppEnumCodeCxts = null;
            // Not supported: the out value is null and E_NOTIMPL is returned.
            return Constants.E_NOTIMPL;
        }

        public int GetLanguageInfo(ref string pbstrLanguage, ref Guid pguidLanguage)
        {
            // pguidLanguage is left unchanged.
            pbstrLanguage = "C";
            return Constants.S_OK;
        }

        public int GetStatementRange(TEXT_POSITION[] pBegPosition, TEXT_POSITION[] pEndPosition)
        {
            // Only index 0 of each array is written, so callers must pass arrays with at least one
            // element.
            pBegPosition[0] = m_start;
            pEndPosition[0] = m_end;
            return Constants.S_OK;
        }

        public int GetSourceRange(TEXT_POSITION[] pBegPosition, TEXT_POSITION[] pEndPosition)
        {
            // The source range is the same as the statement range.
            return GetStatementRange(pBegPosition, pEndPosition);
        }

        public int Compare(enum_DOCCONTEXT_COMPARE Compare, IDebugDocumentContext2[] rgpDocContextSet, uint dwDocContextSetLen, out uint pdwDocContext)
        {
            // Comparison is not supported; the out index is 0.
            pdwDocContext = 0;
            return Constants.E_NOTIMPL;
        }

        public int Seek(int nCount, out IDebugDocumentContext2 ppDocContext)
        {
            // Moving by statements is not supported.
            ppDocContext = null;
            return Constants.E_NOTIMPL;
        }
    }

    /// <summary>
    /// A source file that the debugger opens by its name.
    /// </summary>
    public class DebugDocument : IDebugDocument2
    {
        private readonly string m_url;

        public DebugDocument(string url)
        {
            m_url = url;
        }

        public int GetName(enum_GETNAME_TYPE gnType, out string pbstrFileName)
        {
            // The same name is given for every gnType.
            pbstrFileName = m_url;
            return Constants.S_OK;
        }

        public int GetDocumentClassId(out Guid pclsid)
        {
            // No class id is offered: Guid.Empty with E_NOTIMPL.
            pclsid = Guid.Empty;
            return Constants.E_NOTIMPL;
        }
    }

    /// <summary>
    /// Parses the debugger's expressions in a frame of a thread.
    /// </summary>
    public class DebugExpressionContext : IDebugExpressionContext2
    {
        private readonly DebugThread m_thread;
        private readonly StackTraceInfo m_frame;

        public DebugExpressionContext(DebugThread thread, StackTraceInfo frame)
        {
            m_thread = thread;
            m_frame = frame;
        }

        public int GetName(out string pbstrName)
        {
            // The context is named by the frame's ID.
            pbstrName = m_frame.ID;
            return Constants.S_OK;
        }

        public int ParseText(string pszCode, enum_PARSEFLAGS dwFlags, uint nRadix, out IDebugExpression2 ppExpr, out string pbstrError, out uint pichError)
        {
            // This method reports no parse error itself: the text, radix and flags go to a new
            // DebugExpression for this thread and frame, and S_OK is always returned.
            ppExpr = new DebugExpression(m_thread, m_frame, pszCode, nRadix, dwFlags);
            pbstrError = null;
            pichError = 0;
            return Constants.S_OK;
        }
    }
}
