using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.PInvokeSignatures;
using Microsoft.Win32.SafeHandles;
using System;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.HID.DeviceManagement
{
    /// <summary>
    ///     Responsible to write data to HID device.
    /// </summary>
    internal class OutputReportWriter : IReportWriter
    {
        /// <summary>
        ///     Initialize OutputReportWriter instance.
        /// </summary>
        /// <param name="writeHandle">Write handle</param>
        /// <param name="outputReportBufferSize">Report Buffer size</param>
        public OutputReportWriter(SafeFileHandle writeHandle, int outputReportBufferSize)
        {
            _writeHandle = writeHandle;
            _outputReportBufferSize = outputReportBufferSize;
        }

        /// <summary>
        ///     Write output report to HID device.
        /// </summary>
        /// <param name="outputReportBuffer">Output write buffer</param>
        public void Write(byte[] outputReportBuffer)
        {
            IStatus status = new Status(1000, StatusSeverity.Error, "Write failed");
            // The buffer length must equal the report size exactly. A null buffer fails here on
            // Length.
            if (_writeHandle.IsInvalid || _writeHandle.IsClosed || outputReportBuffer.Length != _outputReportBufferSize) throw new CoreException(status);

            int numberOfBytesWritten = 0;
            // No overlapped structure is passed, so this call blocks until the device accepts the
            // report.
            bool writeStatus = Kernel32.WriteFile(_writeHandle, outputReportBuffer, _outputReportBufferSize, ref numberOfBytesWritten, IntPtr.Zero);

            // A partial write counts as a failure, the same as a failed call.
            if (!writeStatus || numberOfBytesWritten != _outputReportBufferSize)
            {
             throw new CoreException(status);
            }

        }

        /// <summary>
        ///     Close HID device write handle.
        /// </summary>
        public void Close()
        {
            if (_writeHandle != null && !_writeHandle.IsInvalid && !_writeHandle.IsClosed)
            {
                _writeHandle.Close();
            }
        }

        /// <summary>
        ///     Device write buffer size
        /// </summary>
        private readonly int _outputReportBufferSize;

        /// <summary>
        ///     Device write handle.
        /// </summary>
        private readonly SafeFileHandle _writeHandle;
    }
}
