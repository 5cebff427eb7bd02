using System;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils.Internal;

namespace Teltarex.EventsService
{
	/// <summary>
	/// Implementation of the StudioEventsService
	/// </summary>
	public sealed class StudioEventsServiceImpl : IStudioEventsService, SStudioEventsService, ISupportsRaisingStudioEvents
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public StudioEventsServiceImpl()
		{

		}

		/// <summary>
		/// Event which is fired when device changed event happens.
		/// </summary>
		public event EventHandler<DeviceChangedEventArgs> DeviceChangedInProject;

		/// <summary>
		/// Event which is fired when a new project is created in Studio.
		/// </summary>
		public event EventHandler<ProjectCreatedEventArgs> OnProjectCreated;

		/// <summary>
		/// Event which is fired when launch error happens.
		/// </summary>
		public event EventHandler<LaunchErrorEventArgs> OnLaunchError;

		/// <summary>
		/// Event which is fired when debug action changed happens.
		/// </summary>
		public event EventHandler<DebugEventArgs> DebugActionChanged;

		/// <summary>
		/// Copying the event to a local first means a handler that unsubscribes on another thread
		/// between the null check and the call cannot cause a null reference. The other raise
		/// methods follow the same pattern.
		/// </summary>
		void ISupportsRaisingStudioEvents.RaiseDeviceChanged(Func<DeviceChangedEventArgs> argsCretor)
		{
			var handlers = DeviceChangedInProject;
			if (handlers != null)
			{
				// The creator is called only when a subscriber exists, so building the arguments
				// costs nothing when nobody listens.
				handlers(this, argsCretor());
			}
		}

		void ISupportsRaisingStudioEvents.RaiseProjectCreated(ProjectCreatedEventArgs args)
		{
			var handlers = OnProjectCreated;
			if (handlers != null)
			{
				handlers(this, args);
			}
		}

		void ISupportsRaisingStudioEvents.RaiseLaunchError(LaunchErrorEventArgs args)
		{
			var handlers = OnLaunchError;
			if (handlers != null)
			{
				handlers(this, args);
			}
		}

		void ISupportsRaisingStudioEvents.RaiseDebugActionChanged(DebugEventArgs args)
		{
			var handlers = DebugActionChanged;
			if (handlers != null)
			{
				handlers(this, args);
			}
		}
	}
}
