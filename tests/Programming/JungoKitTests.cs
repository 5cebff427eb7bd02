using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Jungo.wdapi_dotnet;
using JungoInterfaces;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.LibJungoUSB.MEFWrapper;
using Xunit;

namespace Tests.Programming
{
    public class JungoKitTests
    {
        // A kit with the command (2) and response (131) pipes on its active setting.
        private static WDU_DEVICE Kit(ushort vid, ushort pid)
        {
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
        public void RaisesAttachAndDetachAndTalksToTheKit()
        {
            IJungoDeviceManager manager = new ProxyJungoDeviceManager();
            var attached = new List<IJungoDevice>();
            var detached = new List<IJungoDevice>();
            manager.OnKitAttached += (s, e) => attached.Add(e.Device);
            manager.OnKitDetached += (s, e) => detached.Add(e.Device);
            manager.CreateJungoDeviceManager(0x03EB, 0x2114);
            try
            {
                wdu_lib_decl.AttachDevice(Kit(0x03EB, 0x9999));
                IntPtr handle = wdu_lib_decl.AttachDevice(Kit(0x03EB, 0x2114));
                IJungoDevice kit = Assert.Single(attached);
                Assert.Equal(0x2114, kit.ProductId);
                Assert.Equal(1u, manager.GetNumOfDevicesAttached());

                Assert.True(kit.Open());
                Assert.Equal(3, kit.Write(new byte[] { 1, 2, 3 }));
                Assert.Equal(new byte[] { 1, 2, 3 }, kit.Read(64));

                wdu_lib_decl.DetachDevice(handle);
                Assert.Equal(0x2114, Assert.Single(detached).ProductId);
                Assert.Equal(0u, manager.GetNumOfDevicesAttached());
            }
            finally
            {
                manager.Dispose();
            }
        }
    }
}
