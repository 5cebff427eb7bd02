/*
 * Exposes an IDebugProgramProvider2 implementation to COM under a fixed class GUID. The
 * constructor and the finalizer do nothing. Each interface method, whether it asks for process
 * data, a program node, a locale or a watch for provider events, throws NotImplementedException. A
 * caller therefore receives an exception instead of an HRESULT from every call.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
	[ComVisible(true), Guid("94C92FFF-A30F-4d3d-8337-B8BD907A6D37")]
	public class DebugProgramProvider: IDebugProgramProvider2
	{
		public DebugProgramProvider()
		{
		}

		~DebugProgramProvider()
		{
		}

		public int GetProviderProcessData(enum_PROVIDER_FLAGS Flags, 
		                                  IDebugDefaultPort2 pPort, 
		                                  AD_PROCESS_ID ProcessId, 
		                                  CONST_GUID_ARRAY EngineFilter, 
		                                  PROVIDER_PROCESS_DATA[] pProcess)
		{
			throw new NotImplementedException();
		}

		public int GetProviderProgramNode(enum_PROVIDER_FLAGS Flags, IDebugDefaultPort2 pPort, AD_PROCESS_ID ProcessId, ref Guid guidEngine, ulong programId, out IDebugProgramNode2 ppProgramNode)
		{
			throw new NotImplementedException();
		}

		public int SetLocale(ushort wLangID)
		{
			throw new NotImplementedException();
		}

		public int WatchForProviderEvents(enum_PROVIDER_FLAGS Flags, IDebugDefaultPort2 pPort, AD_PROCESS_ID ProcessId, CONST_GUID_ARRAY EngineFilter, ref Guid guidLaunchingEngine, IDebugPortNotify2 pEventCallback)
		{
			throw new NotImplementedException();
		}
	}
}
