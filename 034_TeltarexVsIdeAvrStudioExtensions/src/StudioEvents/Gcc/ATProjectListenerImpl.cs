/*
 * Exported through MEF as an ATProjectListener, it passes project-created and device-changed
 * events straight to the GccStudioEvents singleton, which decides whether the project's toolchain
 * is handled.
 */
using ObvaFen.Services;

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.StudioEvents.Gcc
{
    using System.ComponentModel.Composition;
    [Export(typeof(ATProjectListener))]
    public class ATProjectListenerImpl : ATProjectListener
    {
        public override void OnProjectCreated(ProjectCreatedEventArgs args)
        {
            GccStudioEvents.Instance.GccStudioEventsService_OnProjectCreated(args);
        }

        public override void OnDeviceChanged(DeviceChangedEventArgs args)
        {
            GccStudioEvents.Instance.GccStudioEventsServiceDeviceChangedInProject(args);
        }
    }
}
