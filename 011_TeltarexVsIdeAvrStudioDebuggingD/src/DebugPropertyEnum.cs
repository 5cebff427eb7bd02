using System;
using System.Collections.Generic;

using Microsoft.VisualStudio.Debugger.Interop;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    /// <summary>
    /// This class is used to transfer the content item for child and auto variables detail
    /// </summary>
    internal class DebugPropertyEnum : IEnumDebugPropertyInfo2
    {
        private DebugThread m_thread;
        private StackTraceInfo m_stackContext;
        private enum_DEBUGPROP_INFO_FLAGS m_dwFields;
        private uint m_dwRadix;

        string[] m_childrenEntries;
        string m_exprPrefix;
        /// <summary>
        /// The index of the next child to return; Next advances it and Reset sets it back to zero.
        /// </summary>
        int m_position;
        Target m_target;
        /// <summary>
        /// Selects the source of the children: true means they are fetched by range from the parent
        /// expression, false means they come from the fixed expression list.
        /// </summary>
        bool m_gdb;
        int m_numchild;

        private void Config(Target target, DebugThread thread, StackTraceInfo stackContext, string exprPrefix,
            enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix)
        {
            m_target = target;
            m_thread = thread;
            m_dwRadix = dwRadix;
            m_dwFields = dwFields;
            m_exprPrefix = exprPrefix;
            m_stackContext = stackContext;
        }

        /// <summary>
        /// Constructor of the DebugPropertyEnum
        /// </summary>
        /// <param name="thread">Thread in which the variables are</param>
        /// <param name="dwFields">The fields to fill in the DEBUG_PROPERTY_INFO struct; used to optimize the retrieval of property information</param>
        /// <param name="dwRadix">Radix for the output value</param>
        /// <param name="stackContext">Stacktrace context for the current thread</param>
        /// <param name="expressions">List of child expressions</param>
        /// <param name="exprPrefix">Common prefix for child expressions</param>
        public DebugPropertyEnum(Target target, DebugThread thread, StackTraceInfo stackContext, string exprPrefix, string[] expressions,
            enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix)
        {
            Config(target, thread, stackContext, exprPrefix, dwFields, dwRadix);
            m_gdb = false;
            m_childrenEntries = expressions;
        }
        /// <summary>
        /// Constructor for the DebugPropertyEnum
        /// </summary>
        /// <param name="thread">Thread in which the variables are</param>
        /// <param name="dwFields">The fields to fill in the DEBUG_PROPERTY_INFO struct; used to optimize the retrieval of property information</param>
        /// <param name="dwRadix">Radix for the output value</param>
        /// <param name="stackContext">Stack context for the thread that the variables are in</param>
        /// <param name="parent">Parent expression</param>
        /// <param name="numchild">Number of child expressions</param>
        public DebugPropertyEnum(Target target, DebugThread thread, StackTraceInfo stackContext, string parent, int numchild,
            enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix)
        {
            Config(target, thread, stackContext, parent, dwFields, dwRadix);

            m_gdb = true;
            m_numchild = numchild;
        }

        /// <summary>
        /// Used to retrieve the variable's detail
        /// This function also calls DebugProperty to construct the DebugExpressionProperty
        /// and thus create the object which is going to be sent to the debugger
        /// </summary>
        /// <param name="r"> [out] </param>
        /// <param name="expr"> [in] Fully qualified expression</param>
        public void FillIn(out DEBUG_PROPERTY_INFO r, string expr)
        {
            global::ObvaFen.Services.IStatus status;
            ExpressionInfo expression;
            ValueInfo value;
            SymbolInfo symbolInfo;

            // Each child is evaluated as a C expression made by joining the common prefix and the
            // child text, in the current stack frame.
            if (!m_target.ExpressionsProxy.Compute(m_stackContext.ID, "C", m_exprPrefix + expr, out expression, out value, out symbolInfo, out status))
            {
                // When evaluation fails, the entry still shows the expression together with the
                // status message in place of a value.
                r = new DebugExpressionProperty(m_thread, m_stackContext, null, expr, status.Message).ConstructDebugPropertyInfo(m_dwFields, m_dwRadix);
            }
            else
            {
                r = new DebugExpressionProperty(m_thread, m_stackContext, expr, value, expression, symbolInfo, null).ConstructDebugPropertyInfo(m_dwFields, m_dwRadix);
            }
            // The computed expression is only needed to build the property, so it is queued for
            // disposal as soon as the property has been built.
            if (expression != null)
                m_target.ExpressionsProxy.QueueDispose(expression.ID);
            return;
        }

        /// <summary>
        /// Loads children
        /// </summary>
        /// <param name="firstChild">Index of first child</param>
        /// <param name="count">Number of children to load</param>
        /// <param name="rgelt">Children to load</param>

        public void LoadChildren(int firstChild, int count, DEBUG_PROPERTY_INFO[] rgelt)
        {
            if (m_gdb)
            {
                // The range comes from the parent expression itself; the firstChild and count
                // passed in by Next select which children are read.
                var childrens = m_target.ExpressionsProxy.GetChildrenRange(m_exprPrefix, firstChild, count);

                int loop = 0;
                foreach (var child in childrens)
                {
                    var name = child.Expression;
                    var v = new Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.SymbolInfo();
                    var vv = new Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services.ValueInfo();
                    vv.Val = child.Val;
                    vv.Class = 0;
                    v.Length = child.Numchildren;
                    v.Name = child.Type;

                    // Children are written from index zero of rgelt, whatever the value of
                    // firstChild.
                    rgelt[loop++] = new DebugExpressionProperty(m_thread, m_stackContext, name, vv, child, v, null).ConstructDebugPropertyInfo(m_dwFields, m_dwRadix);
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    // This path reads from m_position instead of firstChild; Next passes
                    // m_position, so the two are equal there.
                    FillIn(out rgelt[i], m_childrenEntries[m_position + i]);
                }
            }

        }

        /// <summary>
        /// Creates a new enumerator starting at the current position
        /// </summary>
        /// <param name="ppEnum">The enumeration from that position</param>
        public int Clone(out IEnumDebugPropertyInfo2 ppEnum)
        {
            ppEnum = null;
            return Constants.E_NOTIMPL;
        }

        private int GetChildrenCount()
        {
            if (!m_gdb)
                return m_childrenEntries.Length;
            else
                return m_numchild;
        }

        /// <summary>
        /// Returns the number of elements in the enumeration
        /// </summary>
        /// <param name="pcelt">Variable containing number of elements in the enumeration</param>
        public int GetCount(out uint pcelt)
        {
            pcelt = (uint)GetChildrenCount();
            return Constants.S_OK;
        }
        
        /// <summary>
        /// This function resets the enumeration to the first element
        /// </summary>
        public int Reset()
        {
            lock (this)
            {
                m_position = 0;
                return Constants.S_OK;
            }
        }

        /// <summary>
        /// Skips a number of elements
        /// </summary>
        /// <param name="celt">Number of elements to skip</param>
        public int Skip(uint celt)
        {
            uint nEntriesGotten;
            return Next(celt, null, out nEntriesGotten);
        }

        /// <summary>
        /// Gets the next celt items from the enumeration
        /// </summary>
        /// <param name="nEntriesToGet">Number of needed items from enumeration</param>
        /// <param name="rgelt">Location where nEntriesToGet items can be written</param>
        /// <param name="nEntriesGotten">Number of items actually returned</param>
        public int Next(uint nEntriesToGet, DEBUG_PROPERTY_INFO[] rgelt, out uint nEntriesGotten)
        {
            lock (this)
            {
                int result = Constants.S_OK;
                // The number left is the child count minus the position; for example 10 children
                // at position 8 with 5 requested gives 2.
                nEntriesGotten = (uint)(GetChildrenCount() - m_position);
                if (nEntriesToGet < nEntriesGotten)
                {
                    nEntriesGotten = nEntriesToGet;
                }
                if (rgelt != null)
                {
                    // Skip passes a null array, so the position moves forward without evaluating
                    // any child.
                    LoadChildren(m_position, (int)nEntriesGotten, rgelt);
                }
                m_position += (int)nEntriesGotten;
                return result;
            }
        }
    }
}
