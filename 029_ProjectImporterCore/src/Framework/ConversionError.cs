/*
 * Holds an exception describing a conversion failure; the parameterless constructor leaves
 * Exception null.
 */
namespace ProjectImporter.Core.Framework
{
    using System;

    public class ConversionError
    {
        public readonly Exception Exception;


        public ConversionError()
        {
        }

        public ConversionError(Exception ex)
        {
            this.Exception = ex;
        }
    }
}
