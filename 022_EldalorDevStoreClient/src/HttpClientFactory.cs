/*
 * Builds HTTP clients for the store service: a plain HttpClient, an HttpEntityClient or an
 * HttpEntityConventionClient. Each gets its base address and three default headers: the app id
 * from host, and the client and product versions from clientHost. When the current user is
 * authenticated, each also gets an authorization header built from the user's simple web token.
 * The string overloads first pass the address through StoreAddress.
 */
namespace Eldalor.DevStore.Client
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Security.Claims;
    using Eldalor.DevStore.Authentication;
    using Clide.CommonComposition;
    using System.Net.Http.Formatting;
    using Eldalor.DevStore.Domain;
   
    /// <summary>
    /// Marked as a singleton component, so one factory is shared. The user's authentication state
    /// is still read again on every Create call.
    /// </summary>
    [Component(IsSingleton=true)]
    internal class HttpClientFactory : IHttpClientFactory
    {
        public const string AppIdHeaderName = "App-Id";
        public const string ClientVersionHeaderName = "ClientVersion";
        public const string ProductVersionHeaderName = "ProductVersion";

        /// <summary>
        /// Its User decides, at the moment a client is created, whether an authorization header is
        /// added. A client created before sign-in keeps no header afterwards.
        /// </summary>
        private IAuthenticationContext context;
        
        /// <summary>The client host information that uses this client.</summary>
        private IDevStoreClientHost host;
        
        /// <summary>The client host (not the consumer of the client).</summary>
        private IDevStoreClientHost clientHost;

        public HttpClientFactory(IDevStoreClientHost host, IAuthenticationContext context, IDevStoreClientHost clientHost)
        {
            this.host = host;
            this.context = context;
            this.clientHost = clientHost;
        }

        /// <summary>
        /// The store's address comes from the "StoreAddress" setting in this assembly's configuration, when set.
        /// </summary>
        private static Uri StoreAddress(string baseAddress)
        {
            // When the setting is missing, baseAddress is parsed as is, so it must be an absolute
            // URI. When the setting is present, its address is combined with the path and query of
            // baseAddress.
            var store = AssemblyConfiguration.AppSetting(typeof(HttpClientFactory).Assembly, "StoreAddress");
            return store == null ? new Uri(baseAddress) : new Uri(new Uri(store), new Uri(baseAddress).PathAndQuery);
        }

        public HttpClient CreateClient(string baseAddress)
        {
            return this.CreateClient(StoreAddress(baseAddress));
        }

        public HttpClient CreateClient(Uri baseAddress)
        {
            var client = new HttpClient();
            client.BaseAddress = baseAddress;
            // The app id comes from host, while both versions come from clientHost, which may be a
            // different host.
            client.DefaultRequestHeaders.Add(AppIdHeaderName, host.AppId);
            client.DefaultRequestHeaders.Add(ClientVersionHeaderName, clientHost.ClientVersion);
            client.DefaultRequestHeaders.Add(ProductVersionHeaderName, clientHost.ProductVersion);
            if (context.User.IsAuthenticated)
                client.DefaultRequestHeaders.Authorization = SimpleWebToken.BuildAuthenticationHeader(context.User.GetSwt());

            return client;
        }

        public HttpEntityClient CreateEntityClient(string baseAddress)
        {
            return this.CreateEntityClient(StoreAddress(baseAddress));
        }

        public HttpEntityClient CreateEntityClient(Uri baseAddress)
        {
            // Applies the same header setup as CreateClient to the entity client's underlying Http
            // client. All three Create methods must change together when headers change.
            var client = new HttpEntityClient(baseAddress);            
            client.Http.DefaultRequestHeaders.Add(AppIdHeaderName, host.AppId);
            client.Http.DefaultRequestHeaders.Add(ClientVersionHeaderName, clientHost.ClientVersion);
            client.Http.DefaultRequestHeaders.Add(ProductVersionHeaderName, clientHost.ProductVersion);
            if (context.User.IsAuthenticated)
                client.Http.DefaultRequestHeaders.Authorization = SimpleWebToken.BuildAuthenticationHeader(context.User.GetSwt());

            return client;
        }

        public HttpEntityConventionClient CreateEntityConventionClient(string baseAddress)
        {
            return this.CreateEntityConventionClient(StoreAddress(baseAddress));
        }

        public HttpEntityConventionClient CreateEntityConventionClient(Uri baseAddress)
        {
            var client = new HttpEntityConventionClient(baseAddress);            
            client.Http.DefaultRequestHeaders.Add(AppIdHeaderName, host.AppId);
            client.Http.DefaultRequestHeaders.Add(ClientVersionHeaderName, clientHost.ClientVersion);
            client.Http.DefaultRequestHeaders.Add(ProductVersionHeaderName, clientHost.ProductVersion);
            if (context.User.IsAuthenticated)
                client.Http.DefaultRequestHeaders.Authorization = SimpleWebToken.BuildAuthenticationHeader(context.User.GetSwt());

            return client;
        }
    }
}
