/*
 * Delegate types for callbacks when a USB device attaches, detaches or changes power, and when a
 * pipe transfer completes.
 */
namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB
{
	public delegate void D_USER_ATTACH_CALLBACK(JungoUSBDevice pDev);
	public delegate void D_USER_DETACH_CALLBACK(JungoUSBDevice pDev);
	public delegate void D_USER_POWER_CHANGE_CALLBCAK(JungoUSBDevice pDev);
	public delegate void D_USER_TRANSFER_COMPLETION(USBDevicePipe usbPipe);
}
