using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting
{
    /// <summary>
    /// Class that retrieves a Trace Buffer configuration with L architecture.
    /// </summary>
    internal class LTraceSettingsFinder : TraceSettingsFinder
    {
        /// <summary>
        /// The '&amp;' makes the expression yield the symbol's address, which
        /// CalculateAddressFromExpression parses as hex.
        /// </summary>
        private const string TraceBufferStartAddressFinderExpression = "&_smtb";

        private const string TraceBufferEndAddressFinderExpression = "&_emtb";

        /// <summary>
        ///     Initializes a new instance of the <see cref="LTraceSettingsFinder"/> class.
        /// </summary>
        /// <param name="expressionValueCalculator">
        ///     The value-calculator for target dependent expressions.
        /// </param>
        public LTraceSettingsFinder(IExpressionValueCalculator expressionValueCalculator) : base(expressionValueCalculator)
        {
        }

        /// <summary>
        ///     Gets the Trace start address, being the value of '&amp;_smtb'.
        /// </summary>
        /// <returns>
        ///     Start address of the Trace buffer, or null if the expression value for _smtb could not be found in the cache.
        /// </returns>
        protected override ulong? GetTraceStartAddress()
        {
            return CalculateAddressFromExpression(TraceBufferStartAddressFinderExpression);
        }

        /// <summary>
        ///     Gets the Trace buffer size. Calculated in case of the L architecture by substracting the value of '&amp;_smtb' from '&amp;_emtb'.
        /// </summary>
        /// <returns>
        ///     Size of the Trace buffer, or null if one of the expression values could not be found.
        /// </returns>
        protected override ulong? GetTraceSize()
        {
            // Both symbols are evaluated separately; _smtb is also evaluated again by
            // GetTraceStartAddress.
            var smtb = CalculateAddressFromExpression(TraceBufferStartAddressFinderExpression);
            var emtb = CalculateAddressFromExpression(TraceBufferEndAddressFinderExpression);

            // Lifted subtraction gives null if either symbol is missing, so FindTraceSettings adds
            // no keys. Example: _smtb 0x2000, _emtb 0x2400 gives a size of 0x400 (1024).
            return ( emtb - smtb );
        }
    }
}
