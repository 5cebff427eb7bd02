namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	/// <summary>
	/// The automation object scripts reach as "DataBreakpoint"; while a script drives it no message box is shown.
	/// </summary>
	public class DataBreakpointAutomation
	{
		public static readonly DataBreakpointAutomation Instance = new DataBreakpointAutomation();

		public bool isInAutomation { get; set; }
	}
}
