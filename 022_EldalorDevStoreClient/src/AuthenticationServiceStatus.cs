using System;
using System.Reactive.Subjects;
using Clide;
using Clide.CommonComposition;
using Microsoft.IdentityModel.Claims;

namespace Eldalor.DevStore.Client
{
    /// <summary>
    /// Implementation of <see cref="IResourceStatus"/> for the
    /// authentication service. The authentication service
    /// is always expected to be available, so this implementation
    /// always reports it as online.
    /// </summary>
    [Component(IsSingleton = true)]
    public class AuthenticationServiceStatus : IResourceStatus
    {
        /// <summary>
        /// Gets whether the resource managed by this status controller is 
        /// online or not. For this implementation is <c>true</c>.
        /// </summary>
        /// <value>
        /// <c>true</c> if this resource is online; otherwise, <c>false</c>.
        /// </value>
        public bool IsOnline
        {
            // Hard-coded, so authentication code that checks this status never takes its offline
            // branch.
            get { return true; }
        }

        /// <summary>
        /// Gets a sequence that never signals a change, since the service is always online.
        /// </summary>
        /// <value>
        /// An observable of type boolean.
        /// </value>
        public IObservable<bool> OnlineChanged
        {
            // A fresh subject on every read that nothing ever signals, so subscribers never
            // receive a value or completion.
            get { return new Subject<bool>(); }
        }

        /// <summary>
        /// This service is always available.
        /// </summary>
        public void Refresh()
        {
        }
    }
}
