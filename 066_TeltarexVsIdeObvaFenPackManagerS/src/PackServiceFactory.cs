/*
 * Process-wide singleton that creates the pack manager wrapper's AtPackServiceFactory once and
 * hands out wrapped services from it. Each access to PackDeviceProvider, ComponentServiceProvider
 * or PackRepoProvider asks the wrapper for its service and returns a new proxy around it. Any
 * exception along the way comes out as a PackException with the original as its inner exception.
 */
using System;
using System.Globalization;
using TeltarexPackManagerWrapper;

namespace Teltarex.VsIde.ObvaFen.PackManagerService
{
    internal class PackServiceFactory : IPackServiceFactory
    {
        private global::TeltarexPackManagerWrapper.AtPackServiceFactory _atPackServiceFactory;

        private static object sync = new object();
        /// <summary>
        /// Stays null until a construction succeeds; if Initialize throws, the assignment never
        /// happens and the next access to Instance tries again.
        /// </summary>
        private static PackServiceFactory instance = null;

        private PackServiceFactory()
        {            
            Initialize();
        }

        public static PackServiceFactory Instance
        {
            get
            {
                // The first check skips the lock once the instance exists. The second check,
                // inside the lock, stops two threads that both saw null from creating two
                // factories.
                if (instance == null)
                {
                    lock (sync)
                    {
                        if (instance == null)
                        {
                            instance = new PackServiceFactory();
                        }
                    }
                }

                return instance;
            }
        }

        public IPackDeviceProvider PackDeviceProvider
        {
            get
            {
                 try
                 {
                     // Every read of the property builds a new proxy object around the service the
                     // wrapper returns.
                     return new ProxyPackManager.PackDeviceProviderProxy(_atPackServiceFactory.getPackDeviceService());
                 }
                 catch (Exception e)
                 {
                     string.Format(CultureInfo.CurrentCulture, "Packmanager Initialize failure. Details: {0}", e.Message);
                     throw new ProxyPackManager.PackException("PackManager Initialization failed", e);
                 }
            }
        }

        public IComponentServiceProvider ComponentServiceProvider
        {
            get
            {
                try
                {
                    return new ProxyPackManager.ComponentServiceProviderProxy(_atPackServiceFactory.getComponentService());
                }
                catch (Exception e)
                {
                    string.Format(CultureInfo.CurrentCulture, "Packmanager Initialize failure. Details: {0}", e.Message);
                    throw new ProxyPackManager.PackException("PackManager Initialization failed", e);
                }
            }
        }

        public IPackRepoProvider PackRepoProvider
        {
            get
            {
                try
                {
                    return new ProxyPackManager.PackRepoProviderProxy(_atPackServiceFactory.getPackRepoService());
                }
                catch (Exception e)
                {
                    string.Format(CultureInfo.CurrentCulture, "Packmanager Initialize failure. Details: {0}", e.Message);
                    throw new ProxyPackManager.PackException("PackManager Initialization failed", e);
                }
            }
        }
        #region  Private fields and methods
        private void Initialize()
        {
            try
            {
                // A failure while building the wrapper becomes a PackException here, and it
                // escapes through the private constructor and Instance.
                _atPackServiceFactory = new global::TeltarexPackManagerWrapper.AtPackServiceFactory();
            }
            catch(Exception e)
            {
                string.Format(CultureInfo.CurrentCulture, "Packmanager Initialize failure. Details: {0}", e.Message);
                throw new ProxyPackManager.PackException("PackManager Initialization failed", e);
            }
        }
        #endregion
    }
}
