using System;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// Timestamps as measured by the DGI tool) can be enabled for any, all or none of the enabled interfaces.
    /// As the data is typically not simultaneously configured on multiple interfaces.
    /// It is a global setting in the library and must be called before interface enable for any data the
    /// user wants timestamp on. The function call will activate timestamp for all enabled interfaces.
    /// </summary>
    internal class TimeStampedData
    {
        /// <summary>
        /// One received byte paired with its time offset, as built in
        /// DGIInterface.GetTimeStampedData. Other classes can only read the values.
        /// </summary>
        public TimeStampedData(byte data, TimeSpan timeSpan)
        {
            Data = data;
            TimeSpan = timeSpan;
        }

        public Byte Data  { get; private set; }

        /// <summary>
        /// Held in 100 ns ticks, converted from 0.5333 µs device counts.
        /// </summary>
        public TimeSpan TimeSpan { get; private set; }
    }
}
