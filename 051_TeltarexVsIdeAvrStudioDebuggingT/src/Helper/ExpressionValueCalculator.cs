/*
 * Evaluates an expression through the expressions proxy of the current debug target and formats
 * the result as text for the trace view.
 */
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper
{
    /// <summary>
    /// Evaluates expressions in the current debug target.
    /// </summary>
    public class ExpressionValueCalculator : IExpressionValueCalculator
    {
        private readonly ITargetService _targetService;

        public ExpressionValueCalculator(ITargetService targetService)
        {
            _targetService = targetService;
        }

        public string CalculateExpressionValue(string expression, uint radix)
        {
            // With no target service or no current target there is nothing to evaluate, so the
            // result is null.
            DebugTarget target = _targetService == null ? null : _targetService.GetCurrentTarget();
            if (target == null)
            {
                return null;
            }
            ExpressionInfo info;
            ValueInfo value;
            SymbolInfo symbol;
            IStatus status;
            // Evaluation runs in the target's process context, and a failed compute gives null.
            if (!target.ExpressionsProxy.Compute(target.ProcessesContextid, null, expression, out info, out value, out symbol, out status))
            {
                return null;
            }
            ulong number = value.GetValueAsUlong();
            // For example, 255 gives "0xFF" for radix 16 and "255" for any other radix.
            return radix == 16 ? "0x" + number.ToString("X") : number.ToString();
        }
    }
}
