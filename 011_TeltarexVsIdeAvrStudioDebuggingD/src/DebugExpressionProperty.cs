/*
 * Presents one evaluated expression to the debugger as a property: its name, type, value text,
 * read-only and expandable attributes, children, memory location and size. It works from
 * expression, value and symbol info that are either passed in directly or fetched from the target
 * by an expression context ID. Contexts for which IsGdb() is true take a separate path that copies
 * value and symbol data from the expression info itself. EnumChildren builds child expressions as
 * text from the parent expression, and CreateMemoryContext turns the value into an address inside
 * a device address space for memory views and string reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.Debugger.Interop;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Internal.Services.Remote;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Enumerable = System.Linq.Enumerable;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public class DebugExpressionProperty : IDebugProperty2
    {
        /// <summary>
        /// Value class numbers from the target's value info; they decide expandability and how
        /// EnumChildren lists children.
        /// </summary>
        const int VALUE_CLASS_POINTER = 4;
        const int VALUE_CLASS_ARRAY = 5;
        const int VALUE_CLASS_COMPOSITE = 6;

        DebugThread m_thread;
        DebugTarget m_target;
        string m_expressionContextID;

        ExpressionInfo m_expressionInfo;
        ValueInfo m_valueInfo;
        SymbolInfo m_symbolInfo;
        
        StackTraceInfo m_stackContext;

        string m_displayName;
        string m_errorString;

        /// <summary>
        /// Builds from a target context ID. A missing or non-IsGdb() context has its value
        /// evaluated on the target and its symbol looked up from the value's type, and a missing
        /// context leaves both null. For IsGdb() contexts the value text, the child count (stored
        /// as Length) and the type name are copied into fresh objects. A null ID leaves all info
        /// null, so only the name and error string can be shown.
        /// </summary>
        public DebugExpressionProperty(DebugThread thread, StackTraceInfo stackTrace, string exprID, string displayName, string errorString)
        {
            m_thread = thread;
            m_target = m_thread.GetTargetObject();
            m_expressionContextID = exprID;
            m_stackContext = stackTrace;
            m_errorString = errorString;

            if (m_expressionContextID != null) {

                m_expressionInfo = m_target.ExpressionsProxy.GetContext(m_expressionContextID);
                
                if (m_expressionInfo == null || !m_expressionInfo.IsGdb()) {
                    m_valueInfo = (m_expressionInfo == null) ? null : m_target.ExpressionsProxy.Evaluate(m_expressionInfo.ID);
                    m_symbolInfo = (m_valueInfo == null) ? null : m_target.SymbolsProxy.GetContext(m_valueInfo.Type);
                } else {
                    m_valueInfo = new ValueInfo();
                    m_symbolInfo = new SymbolInfo();

                    m_valueInfo.Val = m_expressionInfo.Val;
                    m_symbolInfo.Length = m_expressionInfo.Numchildren;
                    m_symbolInfo.Name = m_expressionInfo.Type;
                } 
            } else {
                m_expressionInfo = null;
                m_valueInfo = null;
            }

            m_displayName = displayName;
        }

        /// <summary>
        /// Builds from info already computed, as DebugExpression.EvaluateSync and the pointer case
        /// of EnumChildren do; no target calls are made.
        /// </summary>
        public DebugExpressionProperty(DebugThread thread, StackTraceInfo stackTrace, string displayName, ValueInfo vi, ExpressionInfo ei, SymbolInfo si, string errorString)
        {
            m_thread = thread;
            m_target = m_thread.GetTargetObject();
            m_expressionContextID = null;
            m_stackContext = stackTrace;
            m_errorString = errorString;
            m_expressionInfo = ei;
            m_valueInfo = vi;
            m_symbolInfo = si;
            m_displayName = displayName;
        }

        /// <summary>
        /// Passed as a delegate to the value formatter, so memory is read only if the formatter
        /// calls it.
        /// </summary>
        private string stringGetter()
        {
            return ReadStringAtCurrentAddress();
        }

        /// <summary>
        /// Each requested field is filled and flagged in dwFields, while fields not asked for stay
        /// at their defaults; pProperty and its flag are always set.
        /// </summary>
        public DEBUG_PROPERTY_INFO ConstructDebugPropertyInfo(enum_DEBUGPROP_INFO_FLAGS dwFields, uint radix)
        {
            DEBUG_PROPERTY_INFO info = new DEBUG_PROPERTY_INFO();

            info.pProperty = this;
            info.dwFields |= enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_PROP;

            if ((dwFields & enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_FULLNAME) != 0) {
                // Full name of the property
                if (m_expressionInfo != null && m_expressionInfo.IsGdb()) {
                    // IsGdb() contexts use their expression path with any format string appended
                    // after a comma, e.g. path 'a.b' with format 'x' gives 'a.b,x'.
                    info.bstrFullName = m_expressionInfo.ExprPath;
                    if (!string.IsNullOrWhiteSpace(m_expressionInfo.FormatString)) 
                        info.bstrFullName = info.bstrFullName + "," + m_expressionInfo.FormatString;
                    info.dwFields |= enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_FULLNAME;
                } else {
                    if (m_expressionInfo == null) {
                        info.bstrFullName = m_displayName;
                    } else {
                        info.bstrFullName = m_expressionInfo.Expression;
                        string s = string.Empty;
                        if (!string.IsNullOrWhiteSpace(m_expressionInfo.FormatString)) {
                            s = "," + m_expressionInfo.FormatString;
                        }

                        // The suffix is appended only if the expression does not already end with
                        // it: 'v' with format 'x' becomes 'v,x', while 'v,x' stays as is. With no
                        // format s is empty, EndsWith is true and the expression is used
                        // unchanged.
                        if (!m_expressionInfo.Expression.EndsWith(s)) {
                            info.bstrFullName = m_expressionInfo.Expression + s;
                        }
                    }
                    info.dwFields |= enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_FULLNAME;
                }
            }
            if ((dwFields & enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_NAME) != 0) {
                // Name of property
                info.bstrName = (m_displayName);
                info.dwFields |= enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_NAME;
            }
            if ((dwFields & enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_TYPE) != 0) {
                // type: e.g. 'int' or 'char[]'
                info.bstrType = (m_symbolInfo != null) ? m_symbolInfo.Name : "Error";
                info.dwFields |= enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_TYPE;
            }

            // Assignability is passed by ref together with bstrType, so the formatter can change
            // both; the type must therefore be filled before the value, and the result feeds the
            // attributes below even when no value is requested.
            bool canAssign = (m_expressionInfo != null) && m_expressionInfo.CanAssign;
            if ((dwFields & enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_VALUE) != 0) {
                // value
                info.bstrValue = ExpressionsProxy.GetExpressionValueAsString(m_target, stringGetter, m_expressionInfo, m_symbolInfo, m_valueInfo, radix, ref canAssign, ref info.bstrType);
                // A null formatted value falls back to the error message from evaluation, which
                // may itself be null.
                if (info.bstrValue == null) {
                    info.bstrValue = m_errorString;
                }
                info.dwFields |= enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_VALUE;
            }
            // IsGdb() contexts rely on the symbol's child count; other contexts are expandable
            // when the value class is array, pointer or composite.
            bool hasChildren = false;
            if (m_expressionInfo != null && m_expressionInfo.IsGdb()) {
                hasChildren = m_symbolInfo.HasGdbChildren();
            } else if (m_valueInfo != null) {
                hasChildren = (m_valueInfo.Class == VALUE_CLASS_ARRAY || m_valueInfo.Class == VALUE_CLASS_POINTER || m_valueInfo.Class == VALUE_CLASS_COMPOSITE);
            }

            if ((dwFields & enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_ATTRIB) != 0) {
                // property attributes

                if (!canAssign) {
                    // dwAttrib starts at zero, so this assignment and the OR below combine, e.g.
                    // into read-only plus expandable.
                    info.dwAttrib = enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_READONLY;
                }

                if (hasChildren) {
                    info.dwAttrib |= enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_OBJ_IS_EXPANDABLE;
                }

                info.dwFields |= enum_DEBUGPROP_INFO_FLAGS.PROP_INFO_ATTRIB;
            }

            return info;
        }

        /// <summary>
        /// Returns S_OK with a null enumerator when there is nothing to expand, and S_FALSE when
        /// the dereferenced pointer cannot be computed.
        /// </summary>
        public int EnumChildren(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, ref Guid guidFilter, enum_DBG_ATTRIB_FLAGS dwAttribFilter, string pszNameFilter, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum)
        {
            ppEnum = null;

            if (m_expressionInfo == null || m_valueInfo == null) {
                // not valid 
                return VSConstants.S_OK;
            }

            // Children inherit the parent's format as a ',fmt' suffix so they display the same
            // way.
            string formatString = (m_expressionInfo == null) ? "" 
                : string.IsNullOrWhiteSpace(m_expressionInfo.FormatString) ? ""
                : "," + m_expressionInfo.FormatString;

            if (formatString == ",s") {
                // do not do inexact match of formatting for string child elements
                // unless user implicitly provided the exact same formatting
                formatString = "";
            }

            // IsGdb() children are enumerated by parent context ID and child count, without
            // building expression text.
            if (m_expressionInfo.IsGdb()) {
                if (m_symbolInfo.HasGdbChildren()) {
                    ppEnum = new DebugPropertyEnum(m_target, m_thread, m_stackContext, m_expressionInfo.ID, m_symbolInfo.GdbChildCount(), dwFields, dwRadix);
                }
                return VSConstants.S_OK;
            }

            if (m_valueInfo.Class == VALUE_CLASS_COMPOSITE) {
                // Member names come from the symbols of the value's type, and each child name is
                // the member name plus the inherited format.
                List<string> childrenIDs = m_target.SymbolsProxy.GetChildren(m_valueInfo.Type);
                string[] childrenNames = new string[childrenIDs.Count];
                int count = 0;
                foreach (string s in childrenIDs) {
                    SymbolInfo si = m_target.SymbolsProxy.GetContext(s);
                    childrenNames[count++] = si.Name + formatString;
                }
                if (count == 0 && childrenIDs.Count > 0) {
                    // target does not support children lookup (gdb)
                    return VSConstants.S_FALSE;
                }

                string prefix = "";
                string exprPrefix = m_expressionInfo.Expression;

                // A leading '#' is kept outside the parentheses: expression '#s' gives the prefix
                // '#(s).' alongside member names such as 'x'.
                if (exprPrefix[0] == '#') {
                    prefix = "#";
                    exprPrefix = exprPrefix.Substring(1);
                }

                ppEnum = new DebugPropertyEnum(m_target, m_thread, m_stackContext, prefix + "(" + exprPrefix + ").", childrenNames, dwFields, dwRadix); // append '.' to avert evaluation
                childrenNames = null;
                return VSConstants.S_OK;
            }
            if (m_valueInfo.Class == VALUE_CLASS_ARRAY) {
                // Array children are named by index, '[0]' up to '[Length-1]' plus the format, and
                // the prefix '(arr)' has no trailing dot, so the index text follows the
                // parenthesized expression directly.
                string[] childrenNames = new string[m_symbolInfo.Length];
                int count = 0;

                for (int i = 0; i < m_symbolInfo.Length; i++) {
                    string indexStr = "[" + i.ToString() + "]";
                    childrenNames[count++] = indexStr + formatString;
                }

                if (count == 0 && m_symbolInfo.Length > 0) {
                    // target does not support children lookup (gdb)
                    return VSConstants.S_FALSE;
                }

                string prefix = "";
                string exprPrefix = m_expressionInfo.Expression;

                if (exprPrefix[0] == '#') {
                    prefix = "#";
                    exprPrefix = exprPrefix.Substring(1);
                }

                ppEnum = new DebugPropertyEnum(m_target, m_thread, m_stackContext, prefix + "(" + exprPrefix + ")", childrenNames, dwFields, dwRadix);
                childrenNames = null;
                return VSConstants.S_OK;
            } 
            // A pointer gets exactly one child, its dereference, computed now in the current
            // frame; e.g. 'p' with format 'x' gives '*(p),x'.
            if (m_valueInfo.Class == VALUE_CLASS_POINTER) {

                    global::ObvaFen.Services.IStatus ss;
                    string newExpression = "*("+ m_expressionInfo.Expression + ")" + formatString;
                    ExpressionInfo ei;
                    ValueInfo vi;
                    SymbolInfo si;
                    if (!m_target.ExpressionsProxy.Compute(m_stackContext.ID, "C", newExpression, out ei, out vi, out si, out ss)) {
                        return VSConstants.S_FALSE;
                    }

                    // The target-side context is queued for disposal at once, while the child
                    // property keeps the local info objects to fill its fields.
                    if (ei != null) {
                        m_target.ExpressionsProxy.QueueDispose(ei.ID);
                    }

                    DEBUG_PROPERTY_INFO[] childrenInfos = new DEBUG_PROPERTY_INFO[1];
                    // The child's info is built now and handed over in a fixed one-element
                    // enumerator.
                    childrenInfos[0] = new DebugExpressionProperty(m_thread, m_stackContext, newExpression, vi, ei, si, null).ConstructDebugPropertyInfo(dwFields, dwRadix);

                    ppEnum = new DebugPropertyInfoEnumDirect(childrenInfos);
                return VSConstants.S_OK;
            }

            return VSConstants.S_OK;
        }

        public int GetDerivedMostProperty(out IDebugProperty2 ppDerivedMost)
        {
            ppDerivedMost = null;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The method returns custom info for custom viewer support
        /// </summary>
        public int GetExtendedInfo(ref Guid guidExtendedInfo, out object pExtendedInfo)
        {
            Guid guidFrame = new Guid("0e2fc65e-56ce-11d1-b528-00aa004a8797");
            Guid guidDocument = new Guid("3f98de84-fee9-11d0-b47f-00a0244a1dd2");

            Guid guidCustomViewerSupported = new Guid("d9c9da31-ffbe-4eeb-9186-23121e3c088c");
            Guid guidExtendedInfoSlot = new Guid("6df235ad-82c6-4292-9c97-7389770bc42f");
            Guid guidExtendedInfoSignature = new Guid("b5fb6d46-f805-417f-96a3-8ba737073ffd");

            pExtendedInfo = null;
            // Only the frame request yields data, a code context at the frame's instruction
            // pointer; unrecognized GUIDs fall through to S_OK with null.
            if (guidExtendedInfo == guidDocument) {
                throw new Exception("GetExtendedInfo::guidDocument is not implemented.");
            }
            else if (guidExtendedInfo == guidFrame) {
                pExtendedInfo = new DebugCodeContext(m_target, m_stackContext.IP, "prog", 0, 0x00020000ul);
            }
            else if (guidExtendedInfo == guidCustomViewerSupported) {
                throw new Exception("GetExtendedInfo::guidCustomViewerSupported is not implemented.");
            }
            else if (guidExtendedInfo == guidExtendedInfoSlot) {
                throw new Exception("GetExtendedInfo::guidExtendedInfoSlot is not implemented.");
            }
            else if (guidExtendedInfo == guidExtendedInfoSignature) {
                throw new Exception("GetExtendedInfo::guidExtendedInfoSignature is not implemented.");
            }

            // do not return an error code, VSDK will complain. Just return no results
            return VSConstants.S_OK; 
        }

        /// <summary>
        /// Reads up to 128 bytes at the value's address, keeps only the bytes actually read up to
        /// the first zero, decodes them as ASCII and wraps them in double quotes; e.g. bytes 'h',
        /// 'i', 0 give "hi". Returns empty text when no memory context can be built.
        /// </summary>
        string ReadStringAtCurrentAddress() {
            DebugMemoryContext memCtx = CreateMemoryContext();
            if (memCtx == null) {
                return string.Empty;
            }

            DebugMemoryBytes mb = new DebugMemoryBytes(m_target, memCtx);
            uint size = 128; // some random valid size

            byte[] bytes = new byte[size];
            uint read, unreadable = 0;

            mb.ReadAt(memCtx,  size, bytes, out read, ref unreadable);

            byte[] shrunkenBytes = Enumerable.TakeWhile(Enumerable.Take(bytes, (int) read), b => b != 0).ToArray();
            string s = ASCIIEncoding.ASCII.GetString(shrunkenBytes);

            return "\"" + s + "\"";
        }

        /// <summary>
        /// On success the memory bytes object wraps the context from CreateMemoryContext; otherwise
        /// a status is reported and S_FALSE is returned.
        /// </summary>
        public int GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes)
        {
            DebugMemoryContext memCtx = CreateMemoryContext();
            if (memCtx != null) {
                ppMemoryBytes = new DebugMemoryBytes(m_target, memCtx);
                return VSConstants.S_OK;
            } else {
                global::ObvaFen.Services.ATServiceProvider.StatusService.ReportStatus(new global::ObvaFen.Services.Status(22022, global::ObvaFen.Services.StatusSeverity.Error, "**DebugExpressionProperty.GetMemoryBytes() - failed for expression : " + m_expressionInfo.Expression));
                ppMemoryBytes = null;
                return VSConstants.S_FALSE;
            }
        }

        /// <summary>
        /// The value itself is read as the address. For IsGdb() contexts the address space is named
        /// by the format string, and otherwise by the text between the first '{' and the last '}'
        /// of the type name. A FormatException or OverflowException while building gives null.
        /// </summary>
        private DebugCodeContext CreateMemoryContext()
        {
            if (m_expressionInfo == null || m_valueInfo == null) {
                return null;
            }

            ValueInfo vi = m_valueInfo;
            if (vi == null) {
                return null;
            }

            try {
                ulong address = 0;
                address = vi.GetValueAsUlong();

                string mainType = "";
                global::ObvaFen.Services.Device.IAddressSpace context = null;

                if (m_expressionInfo.IsGdb()) {
                    mainType = m_expressionInfo.FormatString;
                } else {

                    // E.g. 'int{data}*': '{' is at 3, so p1 becomes 4, and '}' is at 8, giving
                    // length 4 and the name 'data'.
                    int p1 = m_symbolInfo.Name.IndexOf('{');
                    int p2 = m_symbolInfo.Name.LastIndexOf('}');

                    p1++;

                    int length = p2 - p1;
                    if (p1 != -1 && p2 != -1 && length != 0) {
                        mainType = m_symbolInfo.Name.Substring(p1, length);
                    }
                }

                // An unknown space name falls back to the 'data' space.
                context = m_target.Device.GetAddressSpace(mainType);
                if (context == null) {
                    context = m_target.Device.GetAddressSpace("data");
                }

                ulong startAddress;
                ulong endAddress;

                // The context's bounds run from the space's Start to Start + Size; with no space
                // at all they default to 0 and 0x80.
                if (context != null) {
                    startAddress = context.Start;
                    endAddress = context.Start + context.Size;
                } else {
                    startAddress = 0;
                    endAddress = 0x80;
                }

                // When the current instruction pointer is above 0x80000000, the upper bound widens
                // to 0xFFFFFFFF whatever space was chosen.
                if (m_stackContext.IP > 0x80000000ul) {
                    endAddress = 0xFFFFFFFF;
                }

                string memSpaceId = (context != null) ? context.Id : "data";
                return new DebugCodeContext(m_target, address, memSpaceId, startAddress, endAddress); 
            } catch (FormatException) {
            } catch (OverflowException) {
            }
            return null;
        }

        public int GetMemoryContext(out IDebugMemoryContext2 ppMemory)
        {
            ppMemory = CreateMemoryContext();
            if (ppMemory != null) {
                return VSConstants.S_OK;
            }
            return VSConstants.S_FALSE;
        }

        public int GetParent(out IDebugProperty2 ppParent)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int GetPropertyInfo(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs, uint dwArgCount, DEBUG_PROPERTY_INFO[] pPropertyInfo)
        {
            // Reassigning these parameters does not reach the caller; only the first array slot is
            // filled.
            rgpArgs = null;
            dwArgCount = 0;
            pPropertyInfo[0] = ConstructDebugPropertyInfo(dwFields, dwRadix);

            return (VSConstants.S_OK);
        }

        public int GetReference(out IDebugReference2 ppReference)
        {
            ppReference = null;
            return (VSConstants.S_OK);
        }

        public int GetSize(out uint pdwSize)
        {
            pdwSize = 0;

            if (m_expressionInfo == null || m_valueInfo == null) {
                return VSConstants.S_FALSE;
            }

            // Size comes from the expression info; when either info is missing the result is
            // S_FALSE with zero.
            pdwSize = (uint)m_expressionInfo.Size;
            return VSConstants.S_OK;
        }

        public int SetValueAsReference(IDebugReference2[] rgpArgs, uint dwArgCount, IDebugReference2 pValue, uint dwTimeout)
        {
            return AD7Constants.E_NOTIMPL;
        }

        public int SetValueAsString(string pszValue, uint dwRadix, uint dwTimeout)
        {
            if (m_expressionInfo == null || m_valueInfo == null) {
                return VSConstants.S_FALSE;
            }

            // The text is sent as is to the target by context ID, dwRadix is not used, and S_OK is
            // returned once the request is made.
            m_target.ExpressionsProxy.Assign(m_expressionInfo.ID, pszValue);
            return VSConstants.S_OK;
        }

    }
}
