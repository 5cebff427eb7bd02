using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.PelmeVik
{
	/// <summary>
	/// Opens the kit page of a kit tool when it connects, unless the page's setting for the tool's
	/// serial number says not to.
	/// </summary>
	public class KitToolHook : IToolHook
	{
		public void ToolEvent(ToolSDK t, string theEvent)
		{
			if (theEvent != "connected" || !t.IsEdbgOrPKoB())
				return;

			TargetService.MainThreadDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
			{
				var page = new PelmeVikWindow(t.ToolSerialNumber);
				if (page.ShouldShowOnConnect())
				{
					page.AddKit(t.ToolName, new Dictionary<string, string> { { "Serial number", t.ToolSerialNumber } }, new byte[0]);
					new Window { Title = t.ToolName, Content = page }.Show();
				}
			}));
		}

		public void ToolMenuShowing(ToolSDK t, ContextMenuStrip menu)
		{
		}
	}
}
