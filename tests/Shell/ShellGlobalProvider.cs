using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;

namespace Tests
{
    /// <summary>
    /// The shell's global service provider, which the packages ask outside their site; no shell runs here to set it.
    /// </summary>
    internal static class ShellGlobalProvider
    {
        public static readonly FieldInfo Field = typeof(ServiceProvider).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Single(f => f.FieldType == typeof(ServiceProvider));

        /// <summary>
        /// Global services that answer one service, asked for by its type's id.
        /// </summary>
        internal sealed class OneService : Microsoft.VisualStudio.OLE.Interop.IServiceProvider
        {
            private readonly Type serviceType;
            private readonly object service;

            public OneService(Type serviceType, object service)
            {
                this.serviceType = serviceType;
                this.service = service;
            }

            public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
            {
                bool found = guidService == serviceType.GUID;
                ppvObject = found ? Marshal.GetIUnknownForObject(service) : IntPtr.Zero;
                return found ? VSConstants.S_OK : VSConstants.E_NOINTERFACE;
            }
        }
    }
}
