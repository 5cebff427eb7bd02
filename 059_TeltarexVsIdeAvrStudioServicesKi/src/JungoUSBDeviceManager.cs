/*
 * Tracks attached USB devices that match one vendor/product pair, and optionally one interface
 * number. Construction fills the match table and calls WDU_Init with an event table that routes
 * native notifications to DeviceAttach and DeviceDetach. Attach wraps the handle in a
 * JungoUSBDevice, stores it and passes it to the caller's callback. Detach finds the device by
 * handle, removes it, calls the caller's callback and disposes it. A mutex guards the shared
 * device list.
 */
using System;
using System.Collections;
using System.Threading;
using Jungo.wdapi_dotnet;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB
{
	public class JungoUSBDeviceManager
	{
		private const string MODULE_NAME = "JungoUSBDeviceManager";

		private const string LICENSE_STRING = "<WINDRIVER_LICENSE_STRING>";
		private const string DRIVER_NAME = "atmelwindrvr";

		private IntPtr m_hDriver;
		private ArrayList m_pDevicesList;
		private D_USER_ATTACH_CALLBACK m_dUserAttachCb;
		private D_USER_DETACH_CALLBACK m_dUserDetachCb;
		private WDU_EVENT_TABLE m_eventTable;
		private Mutex m_hMutex;
		private WDU_MATCH_TABLE[] m_matchTableArr = new WDU_MATCH_TABLE[1];
		/// <summary>
		/// -1 accepts every interface; any other value keeps only devices whose current interface
		/// number equals it.
		/// </summary>
		private int m_interfaceID = -1;
		
		//Constructor / Destructor
		public JungoUSBDeviceManager(D_USER_ATTACH_CALLBACK dAttachCb, D_USER_DETACH_CALLBACK dDetachCb, UInt16 wVendorId, UInt16 wProductId)
		{
			initialize(dAttachCb, dDetachCb, wVendorId, wProductId, -1);
		}

		public JungoUSBDeviceManager(D_USER_ATTACH_CALLBACK dAttachCb, D_USER_DETACH_CALLBACK dDetachCb, UInt16 wVendorId, UInt16 wProductId, int interfaceId)
		{
			initialize(dAttachCb, dDetachCb, wVendorId, wProductId, interfaceId);
		}
		
		private void initialize(D_USER_ATTACH_CALLBACK dAttachCb, D_USER_DETACH_CALLBACK dDetachCb, UInt16 wVendorId, UInt16 wProductId, int interfaceId)
		{
			windrvr_decl.WD_DriverName(DRIVER_NAME);

			m_interfaceID = interfaceId;
			m_pDevicesList = new ArrayList();			
			m_dUserAttachCb = dAttachCb;
			m_dUserDetachCb = dDetachCb;
			m_matchTableArr[0].wVendorId = wVendorId;
			m_matchTableArr[0].wProductId = wProductId;
			m_eventTable = new WDU_EVENT_TABLE(DeviceAttach, DeviceDetach);
			m_hMutex = new Mutex();

			wdu_lib_decl.WDU_Init(ref m_hDriver, m_matchTableArr, (uint)m_matchTableArr.Length, ref m_eventTable, LICENSE_STRING, (uint)WD_EVENT_OPTION.WD_ACKNOWLEDGE);
		}

		public void Dispose()
		{		
			if (m_hMutex != null)
				m_hMutex.Close();

			for (int i = 0; i < m_pDevicesList.Count; i++)
			{
				((JungoUSBDevice)m_pDevicesList[i]).Dispose();
			}

			wdu_lib_decl.WDU_Uninit(m_hDriver);
		}

		//Other Public Functions
		public UInt32 GetNumOfDevicesAttached()
		{
			return (UInt32)m_pDevicesList.Count; 
		}

		//Private functions
		private bool DeviceAttach(IntPtr hDevice, ref WDU_DEVICE pDeviceInfo, IntPtr pUserData)
		{			
			bool found = false;
			
			try
			{
				JungoUSBDevice pDev = new JungoUSBDevice(hDevice, ref pDeviceInfo);	
				// Devices on other interfaces are not stored, and the method returns false for
				// them.
				if ((m_interfaceID == -1) || (pDev.GetCurrInterfaceNum() == m_interfaceID))
				{
					m_hMutex.WaitOne();
					m_pDevicesList.Add(pDev);
					m_hMutex.ReleaseMutex();
					// The user callback runs after the mutex is released, so user code never runs
					// while holding the list lock.
					m_dUserAttachCb(pDev);
					found = true;
				}

			}
			catch (CoreException ex)
			{
				ex.Status.ReportStatus();
			}
			catch(Exception ex)
			{
				Status status = new Status(106000, StatusSeverity.Error, "DeviceAttach failed.", ex, MODULE_NAME);
				status.ReportStatus();
			}										
			return found;
		}

		private void DeviceDetach(IntPtr hDevice, IntPtr pUserData)
		{
			JungoUSBDevice pDev = null;

			m_hMutex.WaitOne();

			if (m_pDevicesList.Count == 0)
			{
				m_hMutex.ReleaseMutex();
				return;
			}

			for (int i = 0; i < m_pDevicesList.Count; i++)
			{
				pDev = (JungoUSBDevice)m_pDevicesList[i];

				if (pDev != null && pDev.GethDevice() == hDevice)
					break;

				// Reset on each miss, so after the loop pDev is non-null only when some stored
				// device's handle matched.
				pDev = null;
			}

			if (pDev != null)
			{	
				m_pDevicesList.Remove(pDev);
				// Released before the user callback and Dispose so neither runs under the lock;
				// the empty-list and not-found paths release it too.
				m_hMutex.ReleaseMutex();
				m_dUserDetachCb(pDev);

				pDev.Dispose();
			}
			else
			{
				m_hMutex.ReleaseMutex();
			}				
		}
	}
}
