/*
 * Subscribes to the project-created and device-changed events of the studio events service and
 * raises each through the same service's raising interface. It then checks that the listeners
 * heard them in order, with their arguments. The cast requires the events service to implement
 * that interface.
 */
using System;
using System.Collections.Generic;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils.Internal;
using Xunit;

namespace Tests.CoreServices063
{
    [Collection("ATServiceProvider")]
    public class StudioEventsServiceTests
    {
        [Fact]
        public void RaisesProjectAndDeviceEventsToListeners()
        {
            using (new StudioHost())
            {
                var heard = new List<EventArgs>();
                ATServiceProvider.EventsService.OnProjectCreated += (sender, e) => heard.Add(e);
                ATServiceProvider.EventsService.DeviceChangedInProject += (sender, e) => heard.Add(e);

                // The project system raises them through the same service, as on project creation and
                // on a device change.
                var raiser = (ISupportsRaisingStudioEvents)ATServiceProvider.EventsService;
                var created = new ProjectCreatedEventArgs("ATmega328P", null, "AVR8");
                raiser.RaiseProjectCreated(created);
                // The device change is raised with a factory rather than ready-made args, and the
                // listener receives the args the factory builds.
                raiser.RaiseDeviceChanged(() => new DeviceChangedEventArgs("ATmega328P", "ATmega4809", null));

                // The same instance arrives, not a copy, so listeners see exactly what the raiser
                // built.
                Assert.Same(created, heard[0]);
                Assert.Equal("ATmega4809", ((DeviceChangedEventArgs)heard[1]).NewDevice);
            }
        }
    }
}
