/*
 * Checks that the static service provider serves services from the container it is given. A
 * service registered with a creator callback comes back with its values, repeated reads give the
 * same instance, and an unregistered service reads as null. The provider is reset to null
 * afterwards because it is shared static state. The xUnit collection keeps tests that use it from
 * running in parallel.
 */
using System;
using System.ComponentModel.Design;
using ObvaFen.Services;
using Xunit;

namespace Tests.ObvaFenServices
{
    [Collection("ATServiceProvider")]
    public class ATServiceProviderTests
    {
        private class StudioInfo : IStudioInfoService, SStudioInfoService
        {
            public string DisplayName { get { return "Studio"; } }
            public string ProductName { get { return "Studio"; } }
            public Version ProductVersion { get { return new Version(7, 0); } }
            public string UserAppDataPath { get { return null; } }
            public string IronPythonLibPath { get { return null; } }
        }

        [Fact]
        public void HandsOutTheServiceThatThePackageRegistered()
        {
            // A package adds a creator for its service to the host's container, as in Initialize.
            IServiceContainer host = new ServiceContainer();
            // The creator runs on the first request, and the container keeps its result, which the
            // Same check relies on.
            host.AddService(typeof(SStudioInfoService), (container, type) => new StudioInfo(), true);
            ATServiceProvider.SetServiceProvider(host);
            try
            {
                Assert.Equal("Studio", ATServiceProvider.StudioInfoService.DisplayName);
                Assert.Same(ATServiceProvider.StudioInfoService, ATServiceProvider.StudioInfoService);
                Assert.Null(ATServiceProvider.DialogService);
            }
            finally
            {
                ATServiceProvider.SetServiceProvider(null);
            }
        }
    }
}
