using System;
using System.Runtime.InteropServices;
using System.Threading;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures;
using Microsoft.Win32.SafeHandles;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.DeviceManagement
{
    /// <summary>
    ///     Responsible to read data from HID device.
    /// </summary>
    internal class InputReportReader : IReportReader
    {
        /// <summary>
        ///     Initialize InputReportReader instance.
        /// </summary>
        /// <param name="readHandle">Read handle</param>
        /// <param name="inputReportBufferSize">Report buffer size</param>
        public InputReportReader(SafeFileHandle readHandle, int inputReportBufferSize)
        {
            _readHandle = readHandle;

            // A size of zero or less is rejected here, so Read can always allocate a non-empty
            // buffer.
            if (inputReportBufferSize <= 0)
            {
                IStatus status = new Status(1000, StatusSeverity.Error, "Input report length should be greater than 0");
                throw new CoreException(status);
            }

            _inputReportBufferSize = inputReportBufferSize;
        }

        /// <summary>
        ///     Read input report from the HID device
        /// </summary>
        /// <returns>Input report buffer </returns>
        public byte[] Read()
        {
            IntPtr hidEvent = IntPtr.Zero;
            var hidOverlapped = new NativeOverlapped();
            IntPtr inputReportBuffer = IntPtr.Zero;
            IntPtr overlappedNativeBuffer = IntPtr.Zero;
            int numberOfBytesRead = 0;
            bool mustRelease = true;
            bool readStatus = false;
            // This is always the full report size. If fewer bytes arrive, the tail stays zero.
            var returnReadBuffer = new byte[_inputReportBufferSize];
            IStatus status = new Status(1000, StatusSeverity.Error, "Read failed");

            // This check comes before any native allocation, so throwing here leaks nothing.
            if (_readHandle.IsInvalid || _readHandle.IsClosed)
                throw new CoreException(status);
            try
            {
                //Create Event object and initialize the NativeOverlapped structure.
                InitializeOverlapped(ref hidOverlapped, ref hidEvent);

                // Allocate memory for input buffer to read the data from the device.
                inputReportBuffer = Marshal.AllocHGlobal(_inputReportBufferSize);

                // Allocate memory for "NativeOverlapped" structure.
                overlappedNativeBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(hidOverlapped));
                // The overlapped structure is copied into unmanaged memory. Its address must stay
                // fixed while the read is outstanding, and a managed struct could move.
                Marshal.StructureToPtr(hidOverlapped, overlappedNativeBuffer, false);

                // From here on, the finally block frees the buffers only once the read has
                // completed or has been cancelled and waited out. Until then the driver may still
                // write into them.
                mustRelease = false;

                // perform the read operation
                readStatus = Kernel32.ReadFile(_readHandle, inputReportBuffer, _inputReportBufferSize, ref numberOfBytesRead, overlappedNativeBuffer);

                // Determine the result of the read operation.
                if (!readStatus && (Marshal.GetLastWin32Error() == Win32Error.ERROR_IO_PENDING))
                {
                    // The read gets at most 100 ms to complete before it is cancelled.
                    switch (Kernel32.WaitForSingleObject(hidEvent, 100))
                    // wait and give a chance for the read operation to complete
                    {
                        case Kernel32.WAIT_OBJECT: // if data is read successfully.
                            mustRelease = true;
                            readStatus = Kernel32.GetOverlappedResult(_readHandle, overlappedNativeBuffer, ref numberOfBytesRead, false);
                            break;
                        case Kernel32.WAIT_TIMEOUT: // if timeout expired, may be read is aborted.
                            CancelTransfer(_readHandle);
                            // Cancelling only requests an abort. The infinite wait lets the event
                            // signal before the buffers are freed under the driver.
                            Kernel32.WaitForSingleObject(hidEvent, Kernel32.INFINITE);
                            // After a timeout, readStatus stays false, so Read returns null
                            // instead of throwing.
                            mustRelease = true;
                            break;
                        default: //other errors.
                            CancelTransfer(_readHandle);
                            Kernel32.WaitForSingleObject(hidEvent, Kernel32.INFINITE);
                            mustRelease = true;
                            throw new CoreException(status);
                    }
                }
                else
                {
                    mustRelease = true;
                }

                if (readStatus)
                {
                    // Only the bytes actually read are copied.
                    Marshal.Copy(inputReportBuffer, returnReadBuffer, 0, numberOfBytesRead);
                    return returnReadBuffer;
                }
                // Null means no report arrived in time. It is not an error.
                return null;
            }
            finally
            {
                if (readStatus || mustRelease)
                {
                    if (inputReportBuffer != IntPtr.Zero)
                        Marshal.FreeHGlobal(inputReportBuffer);
                    if (overlappedNativeBuffer != IntPtr.Zero)
                        Marshal.FreeHGlobal(overlappedNativeBuffer);
                    if (hidEvent != IntPtr.Zero)
                        Kernel32.CloseHandle(hidEvent);
                }
            }
        }

        /// <summary>
        ///     Close the HID device handle.
        /// </summary>
        public void Close()
        {
            if (_readHandle != null && !_readHandle.IsInvalid && !_readHandle.IsClosed)
            {
                _readHandle.Close();
            }
        }

        /// <summary>
        ///     Initialize the NativeOverlapped type object, which is required to read/write
        ///     using asynchronous call.
        /// </summary>
        /// <param name="hidOverlapped">NativeOverlapped object to update</param>
        /// <param name="eventObject">Event object to update</param>
        private void InitializeOverlapped(ref NativeOverlapped hidOverlapped, ref IntPtr eventObject)
        {
            // This event is auto-reset and starts non-signalled, so each wait consumes exactly one
            // completion.
            eventObject = Kernel32.CreateEvent(IntPtr.Zero, false, false, "");

            hidOverlapped.OffsetLow = 0;
            hidOverlapped.OffsetHigh = 0;
            hidOverlapped.EventHandle = eventObject;
        }

        /// <summary>
        ///     Cancel IO operation if it is stuck, happens if the device is not able to provide
        ///     data we asked.
        /// </summary>
        /// <param name="readHandle">Read handle to cancel IO</param>
        private void CancelTransfer(SafeFileHandle readHandle)
        {
            // CancelIo returns zero on failure. That case is reported as an exception, not
            // ignored.
            int responseNotReceivedMsgId = Kernel32.CancelIo(readHandle);
            if (responseNotReceivedMsgId == 0)
            {
                IStatus status = new Status(1000, StatusSeverity.Error, "CancelTransfer Failed");
                throw new CoreException(status);
            }
        }

        /// <summary>
        ///     Input report buffer size
        /// </summary>
        private readonly int _inputReportBufferSize;

        /// <summary>
        ///     HID Device read handle
        /// </summary>
        private readonly SafeFileHandle _readHandle;
    }
}
