namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	/// <summary>
	/// Runs work on the thread of the view.
	/// </summary>
	public interface IDispatcher
	{
		void Invoke(System.Action callback);
	}
}
