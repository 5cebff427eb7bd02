/*
 * Wraps any exception as the inner exception under the fixed message "Conversion Failed".
 */
using System;

namespace ConvertAVRtoXC8Wizard.Logger
{
    class ConversionFailedException : Exception
    {
        public ConversionFailedException(Exception ex)
            : base("Conversion Failed", ex)
        {
        }
    }
}
