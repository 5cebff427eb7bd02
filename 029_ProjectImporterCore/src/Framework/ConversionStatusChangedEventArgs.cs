/*
 * Carries an integer progress percentage, raised after each workflow activity and as 100 at the
 * end.
 */
using System;

namespace ProjectImporter.Core.Framework
{
    public class ConversionStatusChangedEventArgs : EventArgs
    {
        public readonly int Percent;
        public ConversionStatusChangedEventArgs(int percent)
        {
            this.Percent = percent;
        }
    }
}
