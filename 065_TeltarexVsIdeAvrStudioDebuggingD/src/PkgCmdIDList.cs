namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	/// <summary>
	/// Command ids of the data breakpoint command set.
	/// </summary>
	internal static class PkgCmdIDList
	{
		public const int cmdidDataBreakpoint = 0x0100;
		public const int cmdidDataBreakpointControl = 0x0101;
		public const int cmdidAddDataBreakpointControl = 0x0102;
	}
}
