/*
 * Wraps another exception under the fixed message "Conversion Failed" and keeps it as the
 * InnerException.
 */
using System;
using ProjectImport.Core.Logging;

namespace ProjectImport.Core.Logging
{
    public class ConversionFailedException : Exception
    {
        public ConversionFailedException(Exception ex)
            : base("Conversion Failed", ex)
        {

        }
    }
}
