/*
 * Options page holding the tool library path. The tool info service reads ToolLibraryPath to find
 * tool description files; an empty value makes it fall back to the shortcut folder, then the
 * installation tools directory.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ObvaFen.Services.Tool;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Services.ToolService
{
	[Guid("C58FC8D3-99ED-4EBE-A1D3-5233F0B64FE6")]
	public class ToolServiceOptions : DialogPage, IToolServiceOptions
	{
		// Default values
		private string m_avrToolLocation = string.Empty;

		#region Presentation Properties

		[Category("Device and Tool libraries")]
		[Description("Specify a Tool library path. In order to use the new Tool library you need to restart Studio.")]
		public string ToolLibraryPath
		{
			get
			{
				return m_avrToolLocation;
			}
			set
			{
				// The service reads this only in the background loader it starts when constructed,
				// so a new value applies after a restart.
				m_avrToolLocation = value;
			}
		}


		#endregion

		protected override void OnApply(PageApplyEventArgs e)
		{
			base.OnApply(e);
		}

	}
}
