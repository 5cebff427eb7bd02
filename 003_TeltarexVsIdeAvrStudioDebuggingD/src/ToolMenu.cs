/*
 * Enumerations for the project kind and for the tool upgrade state, whose values are 0, 1, 2 and
 * 4.
 */
using Teltarex.VsIde.AvrStudio.Debugging.TargetService;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using System.Windows.Interop;
using Microsoft.VisualStudio.PlatformUI;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugCommands
{
	public enum ProjectType
	{
		Unknown = 0,
		AvrAssembler,
		AvrGcc,
		AvrObject,
	}

	public enum ToolUpgradeStatus
	{
        None = 0,
		UpToDate = 1,
		UpgradeRecommended = 2,
		UpgradeNeeded = 4,
	}
}
