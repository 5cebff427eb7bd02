/*
 * Hands a callback to the WPF application's dispatcher and waits for it to finish.
 */
using System.Windows;
using System.Windows.Threading;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	public class DataBreakpointControlDispatcher : IDispatcher
	{
		public void Invoke(System.Action callback)
		{
			Application.Current.Dispatcher.Invoke(callback);
		}
	}
}
