using System;
using System.ComponentModel;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.Interfaces;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel
{
	/// <summary>
	/// The common base of all TraceTab view models.
	/// </summary>
	public abstract class TraceTabBaseViewModel : INotifyPropertyChanged
	{
		#region fields

		private readonly ITraceStatusIndicator TraceStatusIndicator;

		#endregion

		#region constructor

		protected TraceTabBaseViewModel(ITraceStatusIndicator traceStatusIndicator)
		{
			// traceStatusIndicator must not be null; this subscription keeps this view model
			// reachable from the indicator.
			TraceStatusIndicator = traceStatusIndicator;
			TraceStatusIndicator.TraceStatusChanged += TraceStatusIndicatorTraceStatusChanged;
		}

		#endregion

		#region methods

		/// <summary>
		/// Each tab supplies its own help identifier.
		/// </summary>
		public abstract string GetHelpIdentifier();

		/// <summary>
		/// handler to Trace stutus changed event from IDE manager
		/// </summary>
		private void TraceStatusIndicatorTraceStatusChanged(object sender, TraceActionEventArgs e)
		{
			// A derived tab may throw NotImplementedException for an action it does not support;
			// it is swallowed here. Actions other than Start and Stop are ignored.
			try
			{
				switch (e.TraceAction)
				{
					case TraceAction.Start:
						NotifyTraceStart();
						break;

					case TraceAction.Stop:
						NotifyTraceStop();
						break;
				}
			}
			catch (NotImplementedException)
			{
			}
		}
		protected abstract void NotifyTraceStart();
		protected abstract void NotifyTraceStop();
		#endregion

		#region events, which can't be RaisePropertyChanged, need a separate method

		// declare and create them here
		public event PropertyChangedEventHandler PropertyChanged;

		// make some method to call them consistently from the derived class
		protected void RaisePropertyChanged(string propName)
		{
			// Derived classes cannot raise the event directly, so they call this method.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}

		#endregion
	}
}
