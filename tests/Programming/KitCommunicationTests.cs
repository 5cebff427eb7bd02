/*
 * Checks the kit communication service against USB devices attached through the Jungo wrapper
 * library. Kit builds a device record in unmanaged memory, linking device to active interface,
 * interface to active setting, and setting to its pipes. WithKitService swaps the shell's static
 * global provider for one whose component model holds the given MEF exports, sets
 * ATServiceProvider for the status service, starts the service and runs the test, then stops the
 * service and restores both providers. One test exports the wrapper assembly's USB manager and
 * follows a kit through attach, open, write, read and detach; the other exports nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Jungo.wdapi_dotnet;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB.MEFWrapper;
using Xunit;
using Ole = Microsoft.VisualStudio.OLE.Interop;

namespace Tests.Programming
{
    /// <summary>
    /// Each test here sets the static ATServiceProvider, so the collection keeps them from running
    /// alongside the other tests that set it.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class KitCommunicationTests
    {
        // A kit with the command (2) and response (131) pipes on its active setting.
        private static WDU_DEVICE Kit(ushort vid, ushort pid)
        {
            // The two pipe records are written back to back into one block, the second one
            // record's size past the first. bNumEndpoints of 2 says how many records pPipes points
            // at.
            int size = Marshal.SizeOf(typeof(WDU_PIPE_INFO));
            IntPtr pipes = Marshal.AllocHGlobal(2 * size);
            Marshal.StructureToPtr(new WDU_PIPE_INFO { dwNumber = 2 }, pipes, false);
            Marshal.StructureToPtr(new WDU_PIPE_INFO { dwNumber = 131 }, pipes + size, false);
            IntPtr setting = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WDU_ALTERNATE_SETTING)));
            Marshal.StructureToPtr(new WDU_ALTERNATE_SETTING { Descriptor = new WDU_INTERFACE_DESCRIPTOR { bNumEndpoints = 2 }, pPipes = pipes }, setting, false);
            IntPtr iface = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WDU_INTERFACE)));
            Marshal.StructureToPtr(new WDU_INTERFACE { pActiveAltSetting = setting }, iface, false);
            return new WDU_DEVICE { Descriptor = new WDU_DEVICE_DESCRIPTOR { idVendor = vid, idProduct = pid }, pActiveInterface = iface };
        }

        [Fact]
        public void ReportsAJungoKitAttachedAndDetachedAndTalksToIt()
        {
            // The shell's component model holds the USB manager that the Jungo library exports; the kit
            // service asks the shell's global provider for it.
            WithKitService(new CompositionContainer(new AssemblyCatalog(typeof(ProxyJungoDeviceManager).Assembly)), service =>
            {
                var attached = new List<IKit>();
                var detached = new List<IKit>();
                service.OnKitAttached += (s, e) => attached.Add(e.Kit);
                service.OnKitDetached += (s, e) => detached.Add(e.Kit);
                // Only vendor 0x03EB with product 0x2114 is subscribed, so the 0x9999 device
                // attached first must not be reported.
                service.SubscribeJungoKit(0x03EB, 0x2114);
                wdu_lib_decl.AttachDevice(Kit(0x03EB, 0x9999));
                IntPtr handle = wdu_lib_decl.AttachDevice(Kit(0x03EB, 0x2114));

                // Kits of the other buses this machine may have are left aside.
                var kit = Assert.Single(attached.OfType<IJungoKit>());
                Assert.Equal(0x2114, kit.ProductId);
                Assert.Contains(kit, service.GetAttachedKits());
                Assert.True(kit.Open());
                // Write returns the number of bytes sent, and a read of up to 64 bytes must give
                // back the same three bytes.
                Assert.Equal(3, kit.Write(new byte[] { 1, 2, 3 }));
                Assert.Equal(new byte[] { 1, 2, 3 }, kit.Read(64));

                // Detaching by the handle that AttachDevice returned must raise exactly one detach
                // event, carrying the same kit object, and must drop the kit from the attached
                // list.
                wdu_lib_decl.DetachDevice(handle);
                Assert.Same(kit, Assert.Single(detached));
                Assert.DoesNotContain(kit, service.GetAttachedKits());
            });
        }

        [Fact]
        public void AJungoKitIsSubscribedWhenNoUsbManagerIsExported()
        {
            // The shell's component model holds no USB manager.
            WithKitService(new CompositionContainer(), service =>
            {
                // Subscribing must not throw when the component model holds no USB manager, and no
                // Jungo kit is listed afterwards.
                service.SubscribeJungoKit(0x03EB, 0x2114);

                Assert.Empty(service.GetAttachedKits().OfType<IJungoKit>());
            });
        }

        /// <summary>
        /// Runs the test on the kit service with the given exports in the shell's component model.
        /// </summary>
        private static void WithKitService(CompositionContainer exports, Action<IKitCommunicationService> test)
        {
            // The field is static, so it is read and written with a null target. Its old value is
            // kept for the finally block.
            FieldInfo global = ShellGlobalProvider.Field;
            object before = global.GetValue(null);
            global.SetValue(null, new ServiceProvider(new Shell(new ComponentModel(exports))));
            // This second shell answers only the status service; its QueryService finds no
            // component model.
            ATServiceProvider.SetServiceProvider(new Shell(null));
            // As the package creates the service: started before it is handed out.
            IInternalKitCommunicationService started = new KitCommunicationService();
            // The service is started before the test makes its subscriptions and handlers.
            // StopService and both restores sit in finally, so they run even when an assertion
            // fails.
            started.StartService();
            try
            {
                test((IKitCommunicationService)started);
            }
            finally
            {
                started.StopService();
                ATServiceProvider.SetServiceProvider(null);
                global.SetValue(null, before);
            }
        }

        /// <summary>
        /// The shell as the kit service meets it: its status service, and its component model.
        /// </summary>
        private sealed class Shell : IServiceProvider, Ole.IServiceProvider
        {
            private readonly StatusLog status = new StatusLog();
            private readonly ComponentModel model;

            public Shell(ComponentModel model)
            {
                this.model = model;
            }

            /// <summary>
            /// Only the status service is answered through the managed interface; any other type
            /// gets null.
            /// </summary>
            public object GetService(Type serviceType) => serviceType == typeof(SStatusReportService) ? status : null;

            public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
            {
                // The model is handed out as a COM IUnknown pointer only when the SComponentModel
                // GUID is asked for and a model was given. Otherwise the pointer is zero and the
                // method returns a negative failure code, while 0 reports success.
                ppvObject = guidService == typeof(SComponentModel).GUID && model != null ? Marshal.GetIUnknownForObject(model) : IntPtr.Zero;
                return ppvObject == IntPtr.Zero ? unchecked((int)0x80004002) : 0;
            }
        }
    }
}
