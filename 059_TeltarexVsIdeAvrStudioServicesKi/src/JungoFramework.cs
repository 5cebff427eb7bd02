/*
 * Declares two native functions from wdapi1200.dll: one moves data over a USB pipe of an opened
 * device handle, the other reads that device's bus address.
 */
using System;
using System.Runtime.InteropServices;
using Jungo.wdapi_dotnet;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB
{
	internal class JungoFramework
	{
		[DllImport("wdapi1200.dll")]
		public static extern uint WDU_Transfer(IntPtr hDevice, uint dwPipeNum, uint fRead, 
			uint dwOptions, [In, Out] byte[] pBuffer, uint dwBufferSize, ref uint pdwBytesTransferred,
			[In, Out] byte[] pSetupPacket, uint dwTimeout);

		[DllImport("wdapi1200.dll")]
		public static extern uint WDU_GetDeviceAddr(IntPtr hDevice, ref uint pAddress);
	}
}
