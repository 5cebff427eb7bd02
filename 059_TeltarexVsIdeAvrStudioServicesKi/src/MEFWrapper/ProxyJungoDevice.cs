/*
 * Adapts a JungoUSBDevice to IJungoDevice so that raw byte buffers travel over two fixed pipes.
 * Open must succeed first: it scans the device's pipe list and keeps the command pipe for Write
 * and the response pipe for Read. Both transfers use the shared ReadWriteTimeOut, and failures are
 * reported to the status service and raised as CoreException. Close disposes both pipes and then
 * the device.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

using ObvaFen.Services;

using Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB;
using JungoInterfaces;


namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB.MEFWrapper
{
	public class ProxyJungoDevice : IJungoDevice
	{
		/// <summary>
		/// Open compares these against GetPipeNum; Write uses the command pipe and Read uses the
		/// response pipe.
		/// </summary>
		private const uint COMMAND_PIPE_ID = 2;
		private const uint RESPONSE_PIPE_ID = 131;
		private const string MODULE_NAME = "JungoUSB";

		/// <summary>
		/// Fetched once and shared by every instance for all error reports.
		/// </summary>
		private static readonly IStatusReportService StatusService = global::ObvaFen.Services.ATServiceProvider.StatusService;

		private readonly JungoUSBDevice _device;
		private USBDevicePipe _commandPipe;
		private USBDevicePipe _responsePipe;

		public ProxyJungoDevice(JungoUSBDevice pDev)
		{
			_device = pDev;
			// Default timeout passed to every transfer; callers can change it before Read or
			// Write.
			ReadWriteTimeOut = 500;
		}

		public bool Open()
		{
			if (_device != null)
			{
				try
				{
					// Each match overwrites the field, so if a pipe number repeats, the last one
					// listed is kept.
					foreach (USBDevicePipe pipe in _device.GetpPipesList())
					{
						uint pipeId = pipe.GetPipeNum();
						if (pipeId == RESPONSE_PIPE_ID)
						{
							_responsePipe = pipe;
						}
						else if (pipeId == COMMAND_PIPE_ID)
						{
							_commandPipe = pipe;
						}
					}
					// Both pipes are required; if either is missing, control leaves the try and
					// reaches the report below, returning false.
					if ((_responsePipe != null) && (_commandPipe != null))
					{
						return true;
					}
				}
				catch (Exception exc)
				{
					IStatus jungoUSBDeviceFailedOpeningStatus = new Status(106000, StatusSeverity.Error, "Jungo device open Failed", exc, MODULE_NAME);
					StatusService.ReportStatus(jungoUSBDeviceFailedOpeningStatus);
					return false;
				}
			}
			// Reached both for a null device and for a pipe scan that found fewer than the two
			// pipes.
			IStatus deviceIsNullStatus = new Status(106000, StatusSeverity.Error, "Jungo device open Failed", null, MODULE_NAME);
			StatusService.ReportStatus(deviceIsNullStatus);
			return false;
		}

		public bool Close()
		{
			try
			{
				// The pipes are disposed before the device they belong to.
				_commandPipe.Dispose();
				_responsePipe.Dispose();
				_device.Dispose();
			}
			catch (Exception)
			{
				IStatus failedClosingStatus = new Status(106000, StatusSeverity.Error, "Jungo device cannot be closed", null, MODULE_NAME);
				StatusService.ReportStatus(failedClosingStatus);
				return false;
			}
			return true;
		}

		public byte[] Read(int numberofBytes)
		{
			uint uiNumRead = 0;
			// The buffer is sized to the request, and the device may fill less of it.
			byte[] bytesReceived = new byte[numberofBytes];
			try
			{
				if (_responsePipe.UsbPipeTransfer(USBDevicePipe.READ, 0, bytesReceived, (uint)bytesReceived.Length, ref uiNumRead, null, ReadWriteTimeOut).IsOk())
				{
					// Only the bytes actually read are returned; for example, a request for 64
					// that reads 10 gives a 10-element array.
					return bytesReceived.Take((int)uiNumRead).ToArray();
				}
				IStatus jungoUSBDeviceReadFailedStatus = new Status(107000, StatusSeverity.Error, "Read from Jungo device Failed", null, MODULE_NAME);
				StatusService.ReportStatus(jungoUSBDeviceReadFailedStatus);
				throw new CoreException(jungoUSBDeviceReadFailedStatus);
			}
			catch (Exception exc)
			{
				IStatus jungoUSBDeviceReadFailedStatus = new Status(107000, StatusSeverity.Error, "Read from jungo device Failed", exc, MODULE_NAME);
				StatusService.ReportStatus(jungoUSBDeviceReadFailedStatus);
				throw new CoreException(jungoUSBDeviceReadFailedStatus);
			}
		}

		public int Write(byte[] data)
		{
			uint uiOffset = 0;
			uint uinumBytesTransfered = 0;
			try
			{
				// The whole array is sent from offset 0 in one call, and the method returns the
				// count the transfer writes back.
				_commandPipe.UsbPipeTransfer(USBDevicePipe.WRITE, uiOffset, data, (uint)data.Length, ref uinumBytesTransfered, null, ReadWriteTimeOut);
			}
			catch (Exception exc)
			{
				IStatus jungoUSBDeviceWriteFailedStatus = new Status(107000, StatusSeverity.Error, "Write to Jungo device Failed", exc, MODULE_NAME);
				StatusService.ReportStatus(jungoUSBDeviceWriteFailedStatus);
				throw new CoreException(jungoUSBDeviceWriteFailedStatus);
			}
			return (int)uinumBytesTransfered;
		}

		#region Properties
		public uint ReadWriteTimeOut
		{
			get;
			set;
		}
		public UInt16 VendorId
		{
			get
			{
				// VendorId and ProductId fall back to 0 when there is no device.
				if (_device != null)
				{
					return _device.GetVid();
				}
				return 0;
			}
		}
		public UInt16 ProductId
		{
			get
			{
				if (_device != null)
				{
					return _device.GetPid();
				}
				return 0;
			}
		}
		public string DeviceName
		{
			get
			{
				if (_device != null)
				{
					// A fixed name is returned for any wrapped device.
					return "QT600";
				}
				return string.Empty;
			}
		}
		public string SerialNumber
		{
			get
			{
				if (_device != null)
				{
					// The serial number is taken from the device description string.
					return _device.DeviceDescription();
				}
				return string.Empty;
			}
		}
		#endregion
	}
}
