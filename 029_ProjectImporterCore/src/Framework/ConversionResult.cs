/*
 * Pairs a success flag with an optional exception; the engine passes (true, null) or (false,
 * caught exception).
 */
namespace ProjectImporter.Core.Framework
{
    using System;

    public class ConversionResult
    {
        public readonly bool Success;
        public readonly Exception Error;


        public ConversionResult(bool result, Exception ex)
        {
            this.Success = result;
            this.Error = ex;
        }
    }
}
