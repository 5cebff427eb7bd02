/*
 * Wraps a device handle and the driver's device info. The constructor reads the active interface,
 * then that interface's active alternate setting, from the unmanaged structures the info points
 * to. It then builds the pipe list from pipe 0 and that setting's pipes. The getters expose the
 * handle, interface number, vendor and product ids. Dispose releases only the pipe list.
 */
using System;
using System.Runtime.InteropServices;
using Jungo.wdapi_dotnet;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB
{
	/// <summary>
	/// A kit the driver attached: its descriptor and the pipes of its active alternate setting.
	/// </summary>
	public class JungoUSBDevice
	{
		private IntPtr m_hDevice;
		private WDU_DEVICE m_deviceInfo;
		private WDU_ALTERNATE_SETTING m_activeAltSetting;
		private USBDevicePipeList m_pPipesList;

		public JungoUSBDevice(IntPtr hDevice, ref WDU_DEVICE pDeviceInfo)
		{
			m_hDevice = hDevice;
			m_deviceInfo = pDeviceInfo;
			// PtrToStructure copies the structures, so the alternate setting held here is a
			// snapshot taken at construction.
			WDU_INTERFACE activeInterface = (WDU_INTERFACE)Marshal.PtrToStructure(pDeviceInfo.pActiveInterface, typeof(WDU_INTERFACE));
			m_activeAltSetting = (WDU_ALTERNATE_SETTING)Marshal.PtrToStructure(activeInterface.pActiveAltSetting, typeof(WDU_ALTERNATE_SETTING));
			m_pPipesList = new USBDevicePipeList(pDeviceInfo.Pipe0, m_activeAltSetting, hDevice);
		}

		public void Dispose()
		{
			m_pPipesList.Dispose();
		}

		public IntPtr GethDevice()
		{
			return m_hDevice;
		}

		public int GetCurrInterfaceNum()
		{
			return m_activeAltSetting.Descriptor.bInterfaceNumber;
		}

		public USBDevicePipeList GetpPipesList()
		{
			return m_pPipesList;
		}

		public UInt16 GetVid()
		{
			return m_deviceInfo.Descriptor.idVendor;
		}

		public UInt16 GetPid()
		{
			return m_deviceInfo.Descriptor.idProduct;
		}

		public string DeviceDescription()
		{
			// Both ids are upper-case hex padded to four digits: vendor 0x1234 and product 0xAB
			// give "Vid_1234&Pid_00AB".
			return string.Format("Vid_{0:X4}&Pid_{1:X4}", GetVid(), GetPid());
		}
	}
}
