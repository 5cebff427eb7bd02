// The studio events service lets the project system and the debugger raise its events through this.
using System;
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Utils.Internal
{
    public interface ISupportsRaisingStudioEvents
    {
        /// <summary>
        /// The arguments are made only when someone listens.
        /// </summary>
        void RaiseDeviceChanged(Func<DeviceChangedEventArgs> argsCreator);

        void RaiseProjectCreated(ProjectCreatedEventArgs args);

        void RaiseLaunchError(LaunchErrorEventArgs args);

        void RaiseDebugActionChanged(DebugEventArgs args);
    }
}
