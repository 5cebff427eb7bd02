namespace Eldalor.DevStore.Client
{
    using System;
    using System.Net.NetworkInformation;
    using System.Reactive.Subjects;

    /// <summary>
    /// Whether a network is available; changes are pushed when a refresh sees them.
    /// </summary>
    internal class NetworkStatus : IResourceStatus
    {
        private readonly BehaviorSubject<bool> onlineChanged = new BehaviorSubject<bool>(NetworkInterface.GetIsNetworkAvailable());

        public bool IsOnline
        {
            get { return onlineChanged.Value; }
        }

        public IObservable<bool> OnlineChanged
        {
            get { return onlineChanged; }
        }

        public void Refresh()
        {
            var isOnline = NetworkInterface.GetIsNetworkAvailable();
            if (isOnline != onlineChanged.Value)
                onlineChanged.OnNext(isOnline);
        }
    }
}
