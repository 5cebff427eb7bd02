/*
 * Exposes attached kits to the IDE through a service object that the package creates and starts on
 * first request. During Initialize the package registers a factory callback, which builds
 * KitCommunicationService and calls StartService. StartService creates the KitManger, subscribes
 * to its connection changes and starts its monitors, and each change is then forwarded as
 * OnKitAttached or OnKitDetached. On dispose, the package fetches the service and calls
 * StopService to unsubscribe and dispose the manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces;
using SKitCommunicationService = Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.CommonInterfaces.SKitCommunicationService;
using Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService.KitConnectionMonitors;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Services.KitCommunication.KitCommunicationService
{
    /// <summary>
    /// Service that reports attached kits and raises events when kits are attached or detached.
    /// </summary>
    [ComVisible(true)]
    [Guid("2C98213B-4DD3-48A8-A51D-2D86E93FC30F")]
    public class KitCommunicationService : IKitCommunicationService, SKitCommunicationService, IInternalKitCommunicationService
    {
        /// <summary>
        /// Null until StartService runs, so GetAttachedKits and SubscribeJungoKit require the
        /// service to have been started.
        /// </summary>
        private KitManger _kitManger;
        /// <summary>
        /// Each handler starts as an empty delegate, and each has its own lock so attach and detach
        /// subscriptions never block each other.
        /// </summary>
        private EventHandler<KitEventArgs> _onKitAttached = (s, e) => { };
        private EventHandler<KitEventArgs> _onKitDetached = (s, e) => { };
        private readonly object _attachLock = new object();
        private readonly object _detachLock = new object();

        public KitCommunicationService()
        {
        }

        private void _kitManger_OnKitConnectionModified(object sender, KitConnectionStatusEventArgs<IKit> e)
        {
            // The delegate is copied under the lock and invoked outside it, so handlers run
            // without holding the lock and may themselves subscribe or unsubscribe.
            if(e.Connected)
            {
				EventHandler<KitEventArgs> onAttachedCopy;
				lock (_attachLock)
				{
					onAttachedCopy = _onKitAttached;
				}
                if (onAttachedCopy != null)
                    onAttachedCopy(this, new KitEventArgs(e.T1));
            }
            else
            {
				EventHandler<KitEventArgs> onDetachedCopy;
				lock (_detachLock)
				{
					onDetachedCopy = _onKitDetached;
				}
                if (onDetachedCopy != null)
                    onDetachedCopy(this, new KitEventArgs(e.T1));       
            }
        }

        public event EventHandler<KitEventArgs> OnKitAttached
        {           
            add {
                lock(_attachLock)
                {
                    _onKitAttached += value;
                }

                // After subscribing, only the new handler receives one attach event for each kit
                // already connected, so a late subscriber still learns of every present kit.
                List<IKit> attachedKits = GetAttachedKits();
                attachedKits.ForEach(k => value(this, new KitEventArgs(k)));
            }
            remove
            {
                lock (_attachLock)
                {
                    _onKitAttached -= value;
                }
            }
        }

        public event EventHandler<KitEventArgs> OnKitDetached
        {
            add
            {
                lock (_detachLock)
                {
                    _onKitDetached += value;
                }
            }
            remove
            {
                lock (_detachLock)
                {
                    _onKitDetached -= value;
                }
            }
        }

        public List<IKit> GetAttachedKits()
        {
            return _kitManger.GetAttachedKits();
        }
        
        /// <summary>
        /// Unsubscribing before Dispose keeps events raised during shutdown from reaching this
        /// service's subscribers.
        /// </summary>
        void IInternalKitCommunicationService.StopService()
        {
            if (_kitManger != null)
            {
                _kitManger.OnKitConnectionModified -= _kitManger_OnKitConnectionModified;
                _kitManger.Dispose();
            }
        }

        void IInternalKitCommunicationService.StartService()
        {
            _kitManger = new KitManger();
            _kitManger.OnKitConnectionModified += _kitManger_OnKitConnectionModified;
            _kitManger.StartConnectionMonitors();
        }

        public void SubscribeJungoKit(ushort vendorID, ushort productId)
        {
            _kitManger.SubscribeJungoKit(vendorID, productId);
        }
    }

    /// <summary>
    /// Package that provides the kit communication service.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [Guid(GuidList.guidKitCommunicationServicePkgString)]
    [ProvideService(typeof(SKitCommunicationService))]
    public sealed class KitCommunicationServicePackage : Package
    {
        public KitCommunicationServicePackage()
        {
            System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
        }
        /// <summary>
        /// Guards Dispose so StopService runs at most once even if Dispose is called repeatedly.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// This override gets called when the package is getting disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                try
                {
                    if (disposing)
                    {
                        IInternalKitCommunicationService iKitCommunicationService = GetService(typeof(SKitCommunicationService)) as IInternalKitCommunicationService;
                        if (iKitCommunicationService != null)
                        {
                            iKitCommunicationService.StopService();
                        }
                    }
                }
                finally
                {
                    // Setting the flag and calling the base in finally tears the package down even
                    // if StopService throws.
                    _disposed = true;
                    base.Dispose(disposing);
                }
            }
        }

        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            // The AddService call below passes CreateService as a callback with promote set to
            // true, so the service is built only when first requested and is also offered through
            // the parent container.
            base.Initialize();
            
            ((IServiceContainer)this).AddService(typeof(SKitCommunicationService),CreateService,true);            
        }

        /// <summary>
        /// Builds and starts the service only for the SKitCommunicationService type and returns
        /// null for any other type, so callers receive a service that is already running.
        /// </summary>
        private object CreateService(IServiceContainer container, Type serviceType)
        {            
            if(typeof(SKitCommunicationService) == serviceType)
            {
                IInternalKitCommunicationService iKitCommunicationService = new KitCommunicationService();
                iKitCommunicationService.StartService();
                return iKitCommunicationService;
            }
            return null;
        }
        #endregion
    }
}
