/*
 * Evaluates one debugger expression right away, in the constructor. The text passes through each
 * debug hook the target returns, then is computed on the target in the given stack frame, and the
 * resulting expression, value and symbol info are kept along with any failure message. Later calls
 * do no further target work. EvaluateSync wraps the stored results in a new
 * DebugExpressionProperty, and EvaluateAsync raises a completion event whose GetResult calls
 * EvaluateSync.
 */
using System;
using Microsoft.VisualStudio.Debugger.Interop;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    class DebugExpression : IDebugExpression2
    {
        string m_expression;
        public string m_errorString;
        StackTraceInfo m_frameInfo;
        uint m_radix;
        enum_PARSEFLAGS m_flags;

        ExpressionInfo m_expressionInfo;

        ValueInfo m_valueInfo;
        SymbolInfo m_symbolInfo;

        DebugThread m_thread;

        // Make sure we do not dispose the expressionInfo twice, as the AD7 contract dictates
        bool m_expressionInfoOwned;

        public DebugExpression(DebugThread thread, StackTraceInfo frameInfo, string expression, uint radix, enum_PARSEFLAGS flags)
        {
            m_thread = thread;
            m_expressionInfoOwned = true;

            m_expression = expression;
            m_frameInfo = frameInfo;
            m_radix = radix;
            m_flags = flags;
            m_expressionInfo = null;

            m_errorString = null;

            global::ObvaFen.Services.IStatus ss;

            string processed = PerformCallbacks(expression);
            // On a false result the status message is kept so the property built later can show
            // it; on success m_errorString stays null.
            if (!(m_thread.GetTargetObject().ExpressionsProxy.Compute(frameInfo.ID, "C", processed, 
                out m_expressionInfo, out m_valueInfo, out m_symbolInfo, out ss))) {
                    m_errorString = ss.Message;
            }

            // m_expressionInfoOwned was set true above and nothing in between clears it, so
            // disposal of the target-side context is queued whenever Compute returned one, while
            // the local ExpressionInfo object is still handed to properties by EvaluateSync.
            if (m_expressionInfoOwned && m_expressionInfo != null) {
                m_thread.GetTargetObject().ExpressionsProxy.QueueDispose(m_expressionInfo.ID);
            }
        }

        /// <summary>
        /// Hooks are chained: each receives the previous hook's output, so the computed text is
        /// what the last hook returned.
        /// </summary>
        private string PerformCallbacks(string expression)
        {
            m_thread.GetTargetObject().GetDebugHooks().ForEach(x =>
                {
                    expression = x.OnEvalExpr(expression);
                });
            return expression;
        }

        /// <summary>
        /// Evaluation already finished in the constructor, so nothing is in flight here and the
        /// call is only traced.
        /// </summary>
        int IDebugExpression2.Abort()
        {
            System.Diagnostics.Trace.WriteLine("**DebugExpression.Abort()");
            // Cancels asynchronous expression evaluation.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Completion event raised by EvaluateAsync; it holds the expression so the listener can
        /// fetch both it and its result.
        /// </summary>
        public class MyDebugExpressionEvaluationCompleteEvent2 : DebugEvent, IDebugExpressionEvaluationCompleteEvent2
        {
            DebugExpression mDebugExpr;
            public MyDebugExpressionEvaluationCompleteEvent2(DebugThread thread, DebugExpression dbge)
                : base(thread.GetDebugEngine(), thread.m_program.GetProcess(), thread.m_program, thread, new Guid("C0E13A85-238A-4800-8315-D947C960A843"), enum_EVENTATTRIBUTES.EVENT_EXPRESSION_EVALUATION)
            {
                // Store expression object here.
                mDebugExpr = dbge;
            }

            int IDebugExpressionEvaluationCompleteEvent2.GetExpression(out IDebugExpression2 ppExpr)
            {
                ppExpr = mDebugExpr;
                return VSConstants.S_OK;
            }

            int IDebugExpressionEvaluationCompleteEvent2.GetResult(out IDebugProperty2 ppResult)
            {
                // The result is built by EvaluateSync, which ignores the flags, timeout and
                // callback passed here.
                return mDebugExpr.EvaluateSync(enum_EVALFLAGS.EVAL_RETURNVALUE, 100, null, out ppResult);
            }
        }

        public int EvaluateAsync(enum_EVALFLAGS dwFlags, IDebugEventCallback2 pExprCallback)
        {
            System.Diagnostics.Trace.WriteLine("**DebugExpression.EvaluateAsync "+dwFlags.ToString());
            // Asynchronous expression evaluation.
            MyDebugExpressionEvaluationCompleteEvent2 deecoe = new MyDebugExpressionEvaluationCompleteEvent2(m_thread, this);
            // The event is sent before returning; no work runs later because the value was
            // computed when this object was created.
            m_thread.GetDebugEngine().SendDebugEvent(deecoe);
            return VSConstants.S_OK;
        }

        public int EvaluateSync(enum_EVALFLAGS dwFlags, uint dwTimeout, IDebugEventCallback2 pExprCallback, out IDebugProperty2 ppResult)
        {
            // Synchronous expression evaluation.
            ppResult = new DebugExpressionProperty(m_thread, m_frameInfo, m_expression, m_valueInfo, m_expressionInfo, m_symbolInfo, m_errorString);
            // Records that a property has taken the info; the flag is read only in the
            // constructor, so clearing it here affects nothing already queued.
            m_expressionInfoOwned = false;
            return VSConstants.S_OK;
        }



    }
}
