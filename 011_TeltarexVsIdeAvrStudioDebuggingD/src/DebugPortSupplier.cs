/*
 * Supplies the debug ports for this engine. AddPort splits a requested port name of the form
 * "tool#attributes", finds the tool with that name in the target service, and builds a DebugTarget
 * from the tool. It applies the saved attributes to that target and wraps it in a DebugPort that
 * keeps a reference back to this supplier. The Server field, set through SetServer, is later read
 * by DebugProcess when it raises program-create events through that port. EnumPorts and GetPort
 * hand back null ports with S_OK.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
	[ComVisible(true), Guid("A159353A-3D5B-4b09-9076-DAAEA3301BB3")]
	public class DebugPortSupplier: IDebugPortSupplier2,
	                                IDebugPortSupplierEx2,
	                                IDebugPortSupplierDescription2
	{
		private readonly string m_portSupplierName;
		private readonly Guid m_portSupplierId;
		private readonly ITargetService m_targetService;

		public IDebugCoreServer2 Server;

		/// <summary>
		/// Name and id are fixed here, and the id string matches the class's Guid attribute; the
		/// target service is resolved from the global service provider.
		/// </summary>
		public DebugPortSupplier()
		{
			m_portSupplierName = "AVR Hil";
			m_portSupplierId = new Guid("A159353A-3D5B-4b09-9076-DAAEA3301BB3");
			m_targetService = ATServiceProvider.GetService<STargetService, ITargetService>();
		}

		/// <summary>
		/// Chains to the parameterless constructor, so the global lookup still runs before the
		/// injected service replaces it.
		/// </summary>
		public DebugPortSupplier(ITargetService targetService) :this()
		{
			m_targetService = targetService;
		}
		
		~DebugPortSupplier()
		{
			Trace.WriteLine("**DebugPortSupplier.~DebugPortSupplier()");
		}
            
		public int GetDescription(enum_PORT_SUPPLIER_DESCRIPTION_FLAGS[] pdwFlags, out string pbstrText)
		{
			pbstrText = Resources.PortSupplierDescription;
			// No description flags are reported; the caller must pass an array with at least one
			// element.
			pdwFlags[0] = 0;
			return NativeMethods.S_OK;
		}

		public int AddPort(IDebugPortRequest2 portRequest, out IDebugPort2 port)
		{
			Trace.WriteLine("**DebugPortSupplier.AddPort()");
			
			string portNameIn;
			portRequest.GetPortName(out portNameIn);
			
			// "Tool#Saved" gives tokens ["Tool", "Saved"]; a matching name with no '#' has no
			// tokens[1], so the name must carry both parts, and any further '#' sections are
			// ignored.
			string[] tokens = portNameIn.Split(new[] { '#' });
			
			// The first tool whose Name equals the first token exactly wins.
			foreach (KnownTool kt in m_targetService.GetTools())
			{
				if (kt.Name.Equals(tokens[0]))
				{
					DebugTarget target = kt.CreateDebugTarget();
					kt.SetSavedTargetAttributes(target, tokens[1]);
					port = new DebugPort(this, target);
					return NativeMethods.S_OK;
				}
			}
			
			// With no match the user sees an error, the port is null and E_FAIL is returned.
			ATServiceProvider.StatusService.ReportError("Failed to find the specified KnownTool: '" + portNameIn + "'\nPlease verify that the tools is connected\nor modify the project debug options.");
			port = null;
			return NativeMethods.E_FAIL;
		}

		public int CanAddPort()
		{
			Trace.WriteLine("**DebugPortSupplier.CanAddPort()");
			return NativeMethods.S_OK;
		}

		public int EnumPorts(out IEnumDebugPorts2 ppEnum)
		{
			Trace.WriteLine("**DebugPortSupplier.EnumPorts()");
			ppEnum = null;
			return NativeMethods.S_OK;
		}

		public int GetPort(ref Guid guidPort, out IDebugPort2 ppPort)
		{
			Trace.WriteLine("**DebugPortSupplier.GetPort()");
			ppPort = null;
			return NativeMethods.S_OK;
		}

		public int GetPortSupplierId(out Guid pguidPortSupplier)
		{
			Trace.WriteLine("**DebugPortSupplier.GetPortSupplierId()");
			pguidPortSupplier = m_portSupplierId;
			return NativeMethods.S_OK;
		}

		public int GetPortSupplierName(out string pbstrName)
		{
			Trace.WriteLine("**DebugPortSupplier.GetPortSupplierName()");
			pbstrName = m_portSupplierName;
			return NativeMethods.S_OK;
		}

		public int RemovePort(IDebugPort2 pPort)
		{
			Trace.WriteLine("**DebugPortSupplier.RemovePort() - NOT IMPLEMENTED");
			throw new NotImplementedException();
		}
		
		/// <summary>
		/// The server is kept in a public field so ports and processes can pass it when firing
		/// events.
		/// </summary>
		int IDebugPortSupplierEx2.SetServer(IDebugCoreServer2 pServer)
		{
			Trace.WriteLine("**DebugPortSupplier.SetServer()");
			Server = pServer;
			return NativeMethods.S_OK;
		}
	}
}
