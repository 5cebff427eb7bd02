using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting
{
    /// <summary>
    /// Class that retrieves a Trace Buffer configuration with S architecture.
    /// </summary>
    internal class STraceSettingsFinder : TraceSettingsFinder
    {
        /// <summary>
        /// Address-of expression, so the result is read in radix 16 as an address.
        /// </summary>
        private const string TraceBufferStartAddressFinderExpression = "&__tracebuffer__";

        /// <summary>
        /// No '&amp;' here, so the symbol's own value is the size, evaluated in radix 10.
        /// </summary>
        private const string TraceBufferSizeFinderExpression = "__tracebuffersize__";

        /// <summary>
        ///     Initializes a new instance of the <see cref="STraceSettingsFinder"/> class.
        /// </summary>
        /// <param name="expressionValueCalculator">
        ///     The value-calculator for target dependent expressions.
        /// </param>
        public STraceSettingsFinder(IExpressionValueCalculator expressionValueCalculator) : base(expressionValueCalculator)
        {
        }

        /// <summary>
        ///     Gets the Trace start address.
        /// </summary>
        /// <returns>
        ///     Start address of the Trace buffer, or null if the expression value for __tracebuffer__ could not be found.
        /// </returns>
        protected override ulong? GetTraceStartAddress()
        {
            return CalculateAddressFromExpression(TraceBufferStartAddressFinderExpression);
        }

        /// <summary>
        ///     Gets the Trace buffer size. 
        /// </summary>
        /// <returns>
        ///     Size of the Trace buffer.
        /// </returns>
        protected override ulong? GetTraceSize()
        {
            // Null if the symbol cannot be evaluated or its text is not a plain non-negative
            // decimal integer.
            return CalculateValueFromExpression(TraceBufferSizeFinderExpression);
        }
    }
}
