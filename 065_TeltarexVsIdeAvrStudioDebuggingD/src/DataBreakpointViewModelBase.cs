/*
 * Raises PropertyChanged for a given name; copying the handler to a local prevents an unsubscribe
 * between the null check and the call from causing a null call.
 */
using System.ComponentModel;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
	public class DataBreakpointViewModelBase : INotifyPropertyChanged
	{
		#region INotifyPropertyChanged events

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
