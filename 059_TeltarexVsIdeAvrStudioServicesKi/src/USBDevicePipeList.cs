/*
 * Builds the ordered pipe list for a device's active alternate setting. Index 0 holds the pipe
 * passed in, and indexes 1 to bNumEndpoints hold pipes read from the native pPipes array.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Jungo.wdapi_dotnet;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB
{
	public class USBDevicePipeList : ArrayList
	{
		private const string MODULE_NAME = "USBDevicePipeList";

		//Constructor / Destructor
		internal USBDevicePipeList(WDU_PIPE_INFO pPipe0, WDU_ALTERNATE_SETTING pActiveAltSetting, IntPtr hDev)
		{		
			uint i = 0;
		  	
		    uint uiNumPipesInAltSet = pActiveAltSetting.Descriptor.bNumEndpoints;

			UInt32 pPipeSize = (UInt32)Marshal.SizeOf(typeof(WDU_PIPE_INFO));

			try
			{
				Insert(0, new USBDevicePipe(pPipe0, hDev));

				for (i = 0; i < uiNumPipesInAltSet; i++)
				{
					// Each entry is marshalled from pPipes plus i times the struct size. With 2
					// endpoints, the second is read at offset 1*pPipeSize, and the list ends with
					// Count 3.
					USBDevicePipe pipe = new USBDevicePipe((WDU_PIPE_INFO)Convert.ChangeType(Marshal.PtrToStructure(new IntPtr(pActiveAltSetting.pPipes.ToInt64() + ((Int64)i * pPipeSize)), typeof(WDU_PIPE_INFO)), typeof(WDU_PIPE_INFO)), hDev);
					Insert((int)i + 1, pipe);
				}
			}
			catch(CoreException)
			{
				throw;
			}
			catch(Exception ex)
			{
				// A CoreException passes through unchanged. Any other failure is reported here and
				// then rethrown wrapped in a CoreException.
				Status status = new Status(106000, StatusSeverity.Error, "DeviceAttach failed.", ex, MODULE_NAME);
				status.ReportStatus();
				throw new CoreException(status);
			}
		}

		internal void Dispose()
		{
			for (int i = 0; i < this.Count; i++)
			{
				((USBDevicePipe)this[i]).Dispose();
			}			
		}
	}
}
