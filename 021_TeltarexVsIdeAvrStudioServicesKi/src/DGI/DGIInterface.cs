/*
 * Provides the shared life cycle for the DGI data channels. Enable stores the connection handle,
 * allocates the receive buffers and switches the channel on. After that, GetData,
 * GetTimeStampedData, SendData and ClearBuffer route through abstract hooks that each subclass
 * maps to its own library calls. Every public operation other than Enable requires a prior
 * successful Enable and throws DgiException when called out of order. Hook results other than 0
 * are turned into DgiException everywhere except ClearBuffer, which hands the raw result back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.DGI
{
    /// <summary>
    /// DGI Interface base class. All the DGI interface instances must derive from this class.
    /// </summary> 
    internal abstract class DGIInterface 
    {
        #region Constants

        /// <summary>
        /// Hook return codes: only Success (0) is compared against, and any other value counts as a
        /// failed call.
        /// </summary>
        private const int Success = 0;
        private const int Wait = 1;
        private const int Failure = 2;

        /// <summary>
        /// Upper bound on SendData attempts before it gives up and throws.
        /// </summary>
        private const int MaxNumberOfTries = 3;

        #endregion

        #region Private member variables

        /// <summary>
        /// Handle given to Enable and forwarded to every hook; it stays set after Disable and is
        /// replaced on the next Enable.
        /// </summary>
        private uint _dgiHndl = 0;

        /// <summary>
        /// Allocated once on the first Enable and reused for every read, so GetData must copy out
        /// the bytes it returns.
        /// </summary>
        private byte[] _receiveDataBuffer;

        /// <summary>
        /// Stays null until an Enable runs while GetTimeStampStatus is true; once allocated it is
        /// kept for later enables.
        /// </summary>
        private ulong[] _receiveTimeStampBuffer;

        #endregion

        #region Public Abstract Members

        /// <summary>
        /// Name of the interface i.e. USART/SPI/TWI
        /// </summary>
        public abstract string InterfaceName { get; }

        /// <summary>
        /// Read data from the DGI interface
        /// </summary>
        /// <returns></returns>
        public byte[] GetData()
        {
            if (IsEnabled == false)
                throw new DgiException(InterfaceName + " Interface is not enabled. Enable it first");

            int dataSize = 0;
            // The hook fills the shared buffer and reports through dataSize how many bytes it
            // wrote.
            int result = GetDataFromInterface(_dgiHndl, ReceiveDataBuffer, ref dataSize);
            if (result != Success) throw new DgiException(InterfaceName + " Interface Read failed");

            // Copies only the valid prefix, so the caller gets a fresh array of dataSize bytes,
            // which is empty when nothing arrived.
            return ReceiveDataBuffer.Take(dataSize).ToArray();
        }

        /// <summary>
        /// Get Time Stamped Data from the DGI interface
        /// </summary>
        /// <returns></returns>
        public List<TimeStampedData> GetTimeStampedData()
        {
            if (IsEnabled == false)
                throw new DgiException(InterfaceName + " Interface is not enabled. Enable it first");

            // Timestamped reads need the timestamp buffer, which Enable allocates only when this
            // status is on.
            if (GetTimeStampStatus() == false)
                throw new DgiException(InterfaceName + " TimeStamp is not enabled. Enable it first");

            int dataSize = 0;
            int result = GetTimeStampedDataFromInterface(_dgiHndl, ReceiveDataBuffer, ReceiveTimeStampBuffer, ref dataSize);
            if (result != Success) throw new DgiException(InterfaceName + " Interface Read failed");

            var list = new List<TimeStampedData>();

            // Pairs each byte with the count at the same index. The scale turns counts into
            // microseconds and then into 100 ns ticks by multiplying by 10: a count of 3 is about
            // 1.6 µs, which is about 16 ticks, and the cast to long drops any fraction.
            for (int i = 0; i < dataSize; i++)
            {
                // One time stamp count is 0.5333 microseconds.
                TimeStampedData data = new TimeStampedData(ReceiveDataBuffer[i],
                    new TimeSpan((long)((0.5333333333333333 * ReceiveTimeStampBuffer[i]) * 10000.0 / 1000))  // For converting to 100ns ticks
                    );

                list.Add(data);
            }

            return list;
        }

        /// <summary>
        /// Send data to the DGI interface
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int SendData(byte[] data)
        {
            if (IsEnabled == false)
                throw new DgiException(InterfaceName + " Interface is not enabled.Enable it first");

            // dataSize goes in as the length to send and is updated by the hook, so the method
            // returns whatever count the hook last reported.
            int dataSize = data.Length;

            //Check data validity
            if (dataSize > SendBufferSize)
                throw new DgiException(string.Format("Only {0} bytes of data can be sent at a time", SendBufferSize));

            //Send the data
            int loopCount = 0;
            int result = Failure;
            // Makes up to three attempts and sleeps 20 ms after each failure, including the last
            // one. For example, two failures followed by a success return after about 40 ms.
            while (loopCount < MaxNumberOfTries)
            {
                result = SendDataToInterface(_dgiHndl, data, ref dataSize);

                //We need to retry if data is not sent.
                if (result == Success)
                {
                    break;
                }

                System.Threading.Thread.Sleep(20);
                loopCount++;                
            }

            if (result != Success) throw new DgiException(InterfaceName + " Interface Write failed");
            return dataSize;
        }

        #endregion

        #region Public derived members

        public bool IsEnabled { get; private set; }


        #region Public Methods

        /// <summary>
        /// Enables the DGI Interface
        /// </summary>
        /// <param name="dgiHandle"></param>
        public void Enable(uint dgiHandle)
        {
            if (IsEnabled)
                throw new DgiException(InterfaceName + " Interface is already enabled. Disable it first");

            // The handle is stored before the enable call, so it is kept even when enabling fails
            // and IsEnabled stays false.
            _dgiHndl = dgiHandle;

            // The receive buffer holds 1024 * 1024 bytes for all kit types
            if (_receiveDataBuffer == null)
                _receiveDataBuffer = new byte[1024 * 1024];

            // Allocated if timestamp is enabled
            if (_receiveTimeStampBuffer == null)
            {
                // Timestamp storage depends on the subclass setting at enable time; turning
                // timestamps on while enabled allocates nothing until the next Enable.
                if (GetTimeStampStatus())
                    _receiveTimeStampBuffer = new ulong[1024 * 1024];
            }

            int result = EnableInterface(_dgiHndl);
            if (result != Success) throw new DgiException(InterfaceName + " Interface enable failed");

            // Set only after the hook succeeds, so a failed Enable can be retried without calling
            // Disable first.
            IsEnabled = true;
        }

        /// <summary>
        /// Disables a DGI Interface
        /// </summary>
        public void Disable()
        {
            if (IsEnabled == false)
                throw new DgiException(InterfaceName + " Interface is not enabled");

            // On failure IsEnabled stays true, so Disable can be called again.
            int result = DisableInterface(_dgiHndl);
            if (result != Success) throw new DgiException(InterfaceName + " Interface disable failed");

            IsEnabled = false;
        }

        /// <summary>
        /// Clear the DGI Interface buffer
        /// </summary>
        /// <returns></returns>
        public int ClearBuffer()
        {
            if (IsEnabled == false)
                throw new DgiException(InterfaceName + " Interface is not enabled.");

            // Unlike the other operations, the hook result is returned as is and no exception is
            // raised for a non-zero code.
            int result = ClearInterfaceBuffer(_dgiHndl);
            return result;
        }

        #endregion

        #region Protected virtual members

        /// <summary>
        /// Largest payload SendData accepts per call; subclasses may override the default of 256
        /// bytes.
        /// </summary>
        protected virtual int SendBufferSize
        {
            get { return 256; }
        }

        /// <summary>
        /// Reads go through these virtual properties rather than the fields, so subclasses can
        /// supply their own buffers.
        /// </summary>
        protected virtual byte[] ReceiveDataBuffer
        {
            get { return _receiveDataBuffer; }
        }

        protected virtual ulong[] ReceiveTimeStampBuffer
        {
            get { return _receiveTimeStampBuffer; }
        }

        #endregion

        #region Protected Abstract Members

        /// <summary>
        /// Each hook returns 0 on success; the size parameters carry the byte count in and out, as
        /// used by SendData and GetData.
        /// </summary>
        protected abstract int SendDataToInterface(uint dgiHandle, byte[] data, ref int size);

        protected abstract int GetDataFromInterface(uint dgiHandle, byte[] data, ref int size);

        protected abstract int GetTimeStampedDataFromInterface(uint dgiHandle, byte[] data, ulong[] timestamps, ref int size);

        protected abstract int EnableInterface(uint dgiHandle);

        protected abstract int DisableInterface(uint dgiHandle);

        protected abstract bool GetTimeStampStatus();

        protected abstract int ClearInterfaceBuffer(uint dgiHandle);

        #endregion

        #endregion
    }
}
