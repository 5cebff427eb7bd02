using System;
using System.Collections.Generic;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Helper;
using System.Globalization;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.TraceSetting
{
    /// <summary>
    ///     This class calculates the start-address and size of the trace-buffer.
    /// </summary>
    internal abstract class TraceSettingsFinder : ITraceSettingsFinder
    {
        private readonly IExpressionValueCalculator _expressionValueCalculator;

        /// <summary>
        ///     Initializes a new instance of the <see cref="TraceSettingsFinder"/> class.
        /// </summary>
        /// <param name="expressionValueCalculator">
        ///     The value-calculator for target dependent expressions.
        /// </param>
        protected TraceSettingsFinder(IExpressionValueCalculator expressionValueCalculator)
        {
            if (expressionValueCalculator == null)
            {
                throw new ArgumentNullException("expressionValueCalculator");
            }
            _expressionValueCalculator = expressionValueCalculator;
        }

        /// <summary>
        ///     Evaluates the trace-settings.
        /// </summary>
        /// <returns>
        ///     Dictionary containing the trace-settings (trace-size and start-address) as value.
        /// </returns>
        public Dictionary<TraceSettings, ulong> FindTraceSettings()
        {
            // Holds both keys or neither. The validator indexes both keys once it has seen a
            // non-empty dictionary.
            var traceSettings = new Dictionary<TraceSettings, ulong>();
            // The start address is queried before the size.
            var startAddress = GetTraceStartAddress();
            var traceSize = GetTraceSize();
            if (startAddress != null && traceSize != null)
            {
                ulong startAddressValue = startAddress.Value;
                // The cast cannot fail here because both values were checked for null above.
                ulong traceBufferSizeValue = (ulong)traceSize;

                traceSettings.Add(TraceSettings.StartAddress, startAddressValue);
                traceSettings.Add(TraceSettings.TraceSize, traceBufferSizeValue);
            }

            return traceSettings;
        }

        /// <summary>
        ///     Abstract template method for the trace-buffer start-address retrieval.
        /// </summary>
        /// <returns>
        ///     Starting address of the trace-buffer, or null if the expression is not found in the cache.
        /// </returns>
        protected abstract ulong? GetTraceStartAddress();

        /// <summary>
        ///     Abstract template method for the trace-buffer size retrieval.
        /// </summary>
        /// <returns>
        ///     Size of the trace-buffer, or null if the expression is not found in the cache.
        /// </returns>
        protected abstract ulong? GetTraceSize();

        /// <summary>
        ///     Execute the expression and evaluates the result being an address of a symbol.
        /// </summary>
        /// <param name="addressFinderExpression">
        ///     The expression result.
        /// </param>
        /// <returns>
        ///     If the result is not null or empty, the result / otherwise null.
        /// </returns>
        protected ulong? CalculateAddressFromExpression(string addressFinderExpression)
        {
            // Radix 16 asks the calculator for hex text such as "0x2000", the form the parse below
            // expects.
            const uint symbolRadix = 16;
            // HexNumber already includes AllowHexSpecifier, which does not accept a "0x" prefix;
            // hence the Substring(2).
            const NumberStyles symbolNumberStyle = NumberStyles.HexNumber | NumberStyles.AllowHexSpecifier;

            string address = _expressionValueCalculator.CalculateExpressionValue(addressFinderExpression, symbolRadix);

            // Null, empty or whitespace text means the expression could not be evaluated, so the
            // result is null.
            if (!String.IsNullOrWhiteSpace(address))
            {
                UInt64 calculatedAddress;

                // Skip the hexadecimal indicator "0x" in the calculated expression.
                if (!UInt64.TryParse(address.Substring(2), symbolNumberStyle, NumberFormatInfo.InvariantInfo, out calculatedAddress))
                {
                    // Non-hex text after the first two characters, or a value over 64 bits, yields
                    // null rather than throwing.
                    return null;
                }

                // Example: "0x802000" gives 0x802000.
                return calculatedAddress;
            }
            return null;
        }

        /// <summary>
        ///     Execute the expression and evaluates the result being an integer value.
        /// </summary>
        /// <param name="valueFinderExpression">
        ///     The expression result.
        /// </param>
        /// <returns>
        ///     If the result is not null or empty, the result / otherwise null.
        /// </returns>
        protected ulong? CalculateValueFromExpression(string valueFinderExpression)
        {
            // Radix 10 makes the value arrive as plain decimal text, for example "512".
            const uint symbolRadix = 10;
            // Integer allows surrounding whitespace and a sign; "-1" fails to parse as UInt64 and
            // yields null.
            const NumberStyles symbolNumberStyle = NumberStyles.Integer;

            string value = _expressionValueCalculator.CalculateExpressionValue(valueFinderExpression, symbolRadix);

            if (!String.IsNullOrWhiteSpace(value))
            {
                UInt64 calculatedValue;

                // Overflow or non-decimal text yields null.
                if (!UInt64.TryParse(value, symbolNumberStyle, NumberFormatInfo.InvariantInfo, out calculatedValue))
                {
                    return null;
                }

                return calculatedValue;
            }
            return null;
        }
    }
}
