namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	/// <summary>
	/// Setup for ARM data breakpoints: a location only.
	/// </summary>
	public class ArmSetupControlViewModel : SetupControlViewModel
	{
	}
}
