/*
 * One endpoint tied to a device handle. A transfer goes through a new buffer of exactly the
 * requested size: the driver always works from index 0, and the caller's offset is applied only
 * when copying in or out. A driver failure code is mapped to an error Status. Success returns code
 * 0 as Information.
 */
using System;
using Jungo.wdapi_dotnet;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB
{
	/// <summary>
	/// One endpoint of a kit; transfers go through the driver.
	/// </summary>
	public class USBDevicePipe
	{
		private const string MODULE_NAME = "USBDevicePipe";

		public const uint WRITE = 0;
		public const uint READ = 1;

		private WDU_PIPE_INFO m_pipeInfo;
		private IntPtr m_hDevice;

		internal USBDevicePipe(WDU_PIPE_INFO pipeInfo, IntPtr hDev)
		{
			m_pipeInfo = pipeInfo;
			m_hDevice = hDev;
		}

		public uint GetPipeNum()
		{
			return m_pipeInfo.dwNumber;
		}

		/// <summary>
		/// Transfers dwBufferSize bytes from (or into) pBuffer at dwOffset.
		/// </summary>
		public IStatus UsbPipeTransfer(uint fRead, uint dwOffset, byte[] pBuffer, uint dwBufferSize, ref uint pdwBytesTransferred, byte[] pSetupPacket, uint dwTimeout)
		{
			// For example, with a 64-byte pBuffer, offset 16 and size 32, a write sends bytes 16
			// to 47. A read places its bytes from index 16 onward. If offset plus size exceeds
			// pBuffer's length, Array.Copy throws.
			byte[] buffer = new byte[dwBufferSize];
			if (fRead == WRITE)
				Array.Copy(pBuffer, dwOffset, buffer, 0, dwBufferSize);
			// fRead is passed to the driver as the transfer direction.
			uint result = wdu_lib_decl.WDU_Transfer(m_hDevice, GetPipeNum(), fRead, 0, buffer, dwBufferSize, ref pdwBytesTransferred, pSetupPacket, dwTimeout);
			if (result != wdu_lib_decl.WD_STATUS_SUCCESS)
				return new Status(LibJungoUSBStatusCodes.JungoErrorToStatusCode(result), StatusSeverity.Error, "USB transfer failed.", null, MODULE_NAME);
			// Only the bytes actually transferred are copied back, so a short read leaves the rest
			// of pBuffer unchanged.
			if (fRead == READ)
				Array.Copy(buffer, 0, pBuffer, dwOffset, pdwBytesTransferred);
			return new Status(0, StatusSeverity.Information, null);
		}

		internal void Dispose()
		{
		}
	}
}
