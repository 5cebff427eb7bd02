/*
 * Client for the store service that the rest of the extension calls: each method sends a request
 * and returns entities, counts, a download stream or a yes/no flag. One convention client is
 * created in the constructor and serves the IQueryable review and product queries. Before each of
 * those queries, its authentication header is reset to match the current user. Other endpoints
 * (counts, purchase, download, product info) open their own clients from the HTTP factory. Sign-in
 * depends on licence acceptance: SignIn authenticates, then EnsureEula may show the licence
 * dialog, and the user is signed out again if the licence stays unaccepted.
 */
using Eldalor.DevStore.Authentication;
using Eldalor.DevStore.Common;
using Eldalor.DevStore.Contracts;
using Eldalor.DevStore.Domain;
using Clide;
using Clide.CommonComposition;
using Microsoft.VisualStudio.ExtensionManager;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Services.Client;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using ObvaFen.Services.Interfaces;
using System.IO;

namespace Eldalor.DevStore.Client
{
    /// <summary>
    /// Registered as a singleton component, so the shared client and the EMIsOpen flag live on one
    /// instance for all callers.
    /// </summary>
    [Component(IsSingleton = true)]
    class DevStoreClient : IDevStoreClient, IDisposable
    {
        private IAuthenticationStatus authenticationStatus;
        private IAuthenticationContext authenticationContext;
        private IAuthenticationService authenticationService;
        private IDialogWindowFactory dialogFactory;
        private IHttpClientFactory httpFactory;
        private IDevStoreClientHost clientHost;
        /// <summary>
        /// Shared by QueryReviews, QueryProducts and QueryProductUpdates. Its Authorization header
        /// is changed on every such call, and Dispose releases it.
        /// </summary>
        private HttpEntityConventionClient client;
        private IVsExtensionManager extensionManager;
        private IMessageBoxService userMessageService;
        private IDevEnv devEnv;
        private IUserClient me;
        private IEulasClient eulas;
        private bool emIsOpen;

        /// <summary>
        /// Composition constructor: fixes the base service address and casts the extension manager
        /// service to IVsExtensionManager before delegating. The cast throws InvalidCastException
        /// if the service does not implement that interface.
        /// </summary>
        public DevStoreClient(IAuthenticationStatus authenticationStatus, IAuthenticationContext authentaticationContext, IAuthenticationService authenticationService,
            IDialogWindowFactory dialogFactory, IHttpClientFactory httpFactory, IDevStoreClientHost clientHost, IMessageBoxService userMessageService, SVsExtensionManager extensionManager, IDevEnv devEnv, IEulasClient eulasClient)
            : this("https://api.store.example/", authenticationStatus, authentaticationContext, authenticationService, dialogFactory, httpFactory, clientHost, (IVsExtensionManager)extensionManager, userMessageService, devEnv, eulasClient)
        {
        }

        private DevStoreClient(string baseUrl, IAuthenticationStatus authenticationStatus, IAuthenticationContext authenticationContext, IAuthenticationService authenticationService,
            IDialogWindowFactory dialogFactory, IHttpClientFactory httpFactory, IDevStoreClientHost clientHost, IVsExtensionManager extensionManager, IMessageBoxService userMessageService, IDevEnv devEnv, IEulasClient eulasClient)
        {
            this.authenticationStatus = authenticationStatus;
            this.authenticationService = authenticationService;
            this.authenticationContext = authenticationContext;
            this.dialogFactory = dialogFactory;
            this.httpFactory = httpFactory;
            this.clientHost = clientHost;
            this.extensionManager = extensionManager;
            Eulas = eulasClient;
            client = httpFactory.CreateEntityConventionClient(baseUrl);
            // 262144 bytes is 256 × 1024. A query response larger than this cap makes the HTTP
            // client fail the request instead of buffering it.
            client.Http.MaxResponseContentBufferSize = 262144; // 256K
            this.userMessageService = userMessageService;
            this.devEnv = devEnv;
            // UserClient receives this instance, so it is created only after every other field has
            // been assigned.
            Me = new UserClient(this, authenticationContext, dialogFactory, httpFactory);
        }

        #region Common
        public void Dispose()
        {
            // Only the shared convention client is owned by the instance; per-call clients belong
            // to the methods that create them.
            client.Dispose();
        }
        #endregion

        #region IDevStoreClient

        /// <summary>
        /// The header is refreshed first so the review query goes out as the current user, or
        /// anonymously after sign-out.
        /// </summary>
        public IQueryable<ProductReview> QueryReviews(string productId)
        {
            AddOrRemoveAuthenticationHeader();

            var options = new HttpNameValueCollection();
            options.Add("id", productId);

            return client.Query<ProductReview>(options);
        }

        /// <summary>
        /// Uses its own entity client, so no authentication header is attached. The count comes
        /// from the TryGet out argument, and the HTTP status is not examined.
        /// </summary>
        public int QueryReviewsCount(string id)
        {
            using (var client = httpFactory.CreateEntityClient("https://api.store.example/reviews/"))
            {
                var result = 0;
                client.TryGet(string.Format("count?id={0}", id), out result);
                return result;
            }
        }

        /// <summary>
        /// The client is shared, so each query method calls this first; otherwise a header left by
        /// an earlier signed-in user would still be sent after sign-out.
        /// </summary>
        private void AddOrRemoveAuthenticationHeader()
        {
            if (authenticationStatus.User.IsAuthenticated)
                client.Http.AddAuthenticationHeader(authenticationStatus.User);
            else
                client.Http.RemoveAuthenticationHeader();
        }

        public IQueryable<Product> QueryProducts(string searchString)
        {
            AddOrRemoveAuthenticationHeader();

            // false keeps the installed-extension list out of an ordinary search.
            var options = GetQueryProductsOptions(searchString, false);
            return client.Query<Product>(options);
        }


        /// <summary>
        /// Sends the same parameters as QueryProducts, serialised to a query string, e.g.
        /// count?search=...&amp;platform=... A 503 shows the offline notice, but the count is still
        /// returned.
        /// </summary>
        public int QueryProductsCount(string searchString)
        {
            AddOrRemoveAuthenticationHeader();

            var options = GetQueryProductsOptions(searchString, false).ToString();
            using (var client = httpFactory.CreateEntityClient("https://api.store.example/products/"))
            {
                var result = 0;
                // The status of the returned response is read, so TryGet must return a response
                // object even when the request fails.
                var httpResponse = client.TryGet(string.Format("count?{0}", options), out result);
                CheckIfOfflineMode(httpResponse.StatusCode);
                return result;
            }
        }


        /// <summary>
        /// Reacts only to 503 Service Unavailable, and only by showing a message box. It never
        /// throws, so callers carry on with whatever result they already have.
        /// </summary>
        private void CheckIfOfflineMode(HttpStatusCode status)
        {
            if (status == HttpStatusCode.ServiceUnavailable)
            {
                userMessageService.Show("Teltarex Gallery is temporarily offline, please try again in a few minutes.", "Teltarex Studio");
            }
        }

        /// <summary>
        /// Builds the query parameters: search (null becomes empty), platform (the host SKUs
        /// serialised as JSON), and optionally installedProducts.
        /// </summary>
        private HttpNameValueCollection GetQueryProductsOptions(string searchString, bool includeInstalledProducts)
        {
            var options = new HttpNameValueCollection();
            options.Add("search", searchString ?? string.Empty);
            options.Add("platform", new JsonSerializer().SerializeEx(clientHost.SKUs));

            if (includeInstalledProducts)
            {
                // Keeps only extensions that have a header and identifier and are not system
                // components, pairing each identifier with its version string.
                var installedProducts = extensionManager.GetInstalledExtensions()
                    .Where(extension => extension.Header != null && extension.Header.Identifier != null && !extension.Header.SystemComponent)
                    .Select(extension => new KeyValuePair<string, string>(extension.Header.Identifier, extension.Header.Version.ToString())).ToList();
                var installedProductsString = new JsonSerializer().SerializeEx(installedProducts);
                // The installed list is dropped whole, not truncated, when it would push the query
                // to 15000 characters or more. For example, 2000 characters of base options plus a
                // 14000-character list total 16000, so the server receives only search and
                // platform.
                if (options.ToString().Length + installedProductsString.Length < 15000)
                    options.Add("installedProducts", installedProductsString);
            }

            return options;
        }

        /// <summary>
        /// Same as QueryProducts except that true attaches the installed extensions and their
        /// versions to the query.
        /// </summary>
        public IQueryable<Product> QueryProductUpdates(string searchString)
        {
            AddOrRemoveAuthenticationHeader();

            var options = GetQueryProductsOptions(searchString, true);
            return client.Query<Product>(options);
        }


        /// <summary>
        /// Counts with the installed-product options. The response status is not examined, so no
        /// offline notice appears here.
        /// </summary>
        public int QueryProductUpdatesCount(string searchString)
        {
            var options = GetQueryProductsOptions(searchString, true).ToString();
            using (var client = httpFactory.CreateEntityClient("https://api.store.example/products/"))
            {
                var result = 0;
                var httpResponse = client.TryGet(string.Format("count?{0}", options), out result);
                return result;
            }
        }

        public IUserClient Me
        {
            get { return me; }
            private set { me = value; }
        }

        public IEulasClient Eulas
        {
            get { return eulas; }
            private set { eulas = value; }
        }

        /// <summary>
        /// Blocks on the authentication task through Result, so a faulted task surfaces as an
        /// AggregateException. Success counts only when the user licence is also in place.
        /// </summary>
        public bool SignIn()
        {
            var isAuthenticated = authenticationService.Authenticate().Result;

            // The && order means EnsureEula, and so the licence dialog, runs only after
            // authentication has succeeded.
            if (isAuthenticated && !EnsureEula(EulaKind.User))
            {
                //Revert
                authenticationService.SignOut();
                // The sign-out above undoes the authentication, and this keeps the return value
                // consistent with it.
                isAuthenticated = false;
            }
            return isAuthenticated;
        }

        /// <summary>
        /// Puts the current user's token header and the host App-Id on a caller's WebClient.
        /// IsAuthenticated is not checked, so callers must already be signed in.
        /// </summary>
        public void SetAuthenticationHeaders(WebClient client)
        {
            var header = SimpleWebToken.BuildAuthenticationHeader(authenticationStatus.User.GetSwt());
            client.Headers.Add("Authorization", header.ToString());
            client.Headers.Add("App-Id", clientHost.AppId);
        }

        public Stream GetProductStream(Release release, CancellationToken token)
        {
            using (var client = httpFactory.CreateClient("https://api.store.example/products/"))
            {
                // 500 × 1024 × 1024 = 524288000 bytes, which lets a whole release package be
                // buffered.
                client.MaxResponseContentBufferSize = 500 * 1024 * 1024; // 500MB
                // Blocks on the request; the token passed in can cancel it.
                var response = client.GetAsync(string.Format("get/{0}", release.Id.ToString()), token).Result;
                // Any status other than 200 raises DataServiceClientException carrying the
                // response body and numeric status.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new DataServiceClientException(response.Content.ReadAsString(), (int)response.StatusCode);
                }
                return response.Content.ContentReadStream();
            }
        }

        /// <summary>
        /// Fetches product details by id from the info endpoint.
        /// </summary>
        public Product GetProduct(string productId)
        {
            var client = httpFactory.CreateEntityClient("https://api.store.example/products/");
            var product = client.Get<Product>("info", productId);
            return product;
        }

        /// <summary>
        /// On HttpEntityException, a 503 shows the offline notice and the exception is rethrown
        /// unchanged, so the caller still sees the failure.
        /// </summary>
        public string GetDownloadUrl(string releaseId)
        {
            try
            {
                var client = httpFactory.CreateEntityClient("https://api.store.example/products/");
                var product = client.Get<string>("getDownloadUrl", releaseId);
                return product;
            }
            catch (HttpEntityException e)
            {
                CheckIfOfflineMode(e.Response.StatusCode);
                throw;
            }
        }

        public void Purchase(Release release)
        {
            using (var client = httpFactory.CreateEntityClient("https://api.store.example/products/"))
            {
                // Sends the signed-in user's token directly, not through
                // AddOrRemoveAuthenticationHeader, so it does not depend on the shared client's
                // state.
                client.Http.DefaultRequestHeaders.Authorization = SimpleWebToken.BuildAuthenticationHeader(authenticationStatus.User.GetSwt());

                var order = new PurchaseOrder { ReleaseId = release.Id, Price = release.FullPrice };
                // The order variable is reused as the out target, but only the status code decides
                // success.
                var response = client.TryPost("purchase", order, out order);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new DataServiceClientException(response.Content.ReadAsString(), (int)response.StatusCode);
                }
            }
        }

        /// <summary>
        /// Returns the server's flag and fills message with the response body, replacing it with
        /// the offline notice on 503. No message box is shown here; displaying the message is left
        /// to the caller.
        /// </summary>
        public bool CanPurchase(Release release, out string message)
        {
            var result = false;
            var client = httpFactory.CreateEntityClient("https://api.store.example/products/");
            var response = client.TryGet(string.Format("canPurchase?releaseId={0}", release.Id.ToString()), out result);
            message = response.Content.ReadAsString();
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                message = "Teltarex Gallery is temporarily offline, please try again in a few minutes.";
            }
            return result;
        }

        /// <summary>
        /// Returns true at once when the user already has the current licence of this kind.
        /// Otherwise it shows the licence dialog and checks again only if the dialog closes with
        /// true. Cancelling, or a null result, keeps false.
        /// </summary>
        public bool EnsureEula(EulaKind kind)
        {
            var hasCurrentEula = Me.HasCurrentEula(kind);
            if (!hasCurrentEula)
            {
                var dialog = dialogFactory.CreateDialog<LicenseDialog, LicenseDialogViewModel>(devEnv.ServiceLocator);
                {
                    // The view model is taken with as, so a dialog whose DataContext is some other
                    // type still shows, just without the kind set.
                    var viewModel = dialog.DataContext as LicenseDialogViewModel;
                    if (viewModel != null)
                        viewModel.EulaKind = kind;

                    if (dialog.ShowDialog() ?? false)
                    {
                        // Invalidate runs before the recheck so HasCurrentEula is asked again
                        // after the user data is reset.
                        Me.Invalidate();
                        hasCurrentEula = Me.HasCurrentEula(kind);
                    }
                }
            }

            return hasCurrentEula;
        }

        /// <summary>
        /// Builds a fresh convention client on the products path and returns its category query.
        /// </summary>
        public IEnumerable<Category> GetCategories()
        {
            var client = httpFactory.CreateEntityConventionClient("https://api.store.example/products/");
            return client.Query<Category>();
        }

        public void SignOut()
        {
            authenticationService.SignOut();
        }

        public CoreUpdate CheckForUpdate()
        {
            return new CoreUpdate() { IsRequired = true, Version = "6.1.555",
            Url = "www.google.com"};
        }

        /// <summary>
        /// Reads the authentication context, whereas the header logic above reads
        /// authenticationStatus.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return authenticationContext.User.IsAuthenticated; }
        }

        public bool EMIsOpen
        {
            get { return emIsOpen; }
            set { emIsOpen = value; }
        }
        #endregion
    }

    /// <summary>
    /// Overloads that accept Action or Func&lt;T&gt; directly. Invoke blocks until the delegate has
    /// run on the dispatcher thread, while BeginInvoke only queues it and returns.
    /// </summary>
    public static class DispatcherExtensions
    {
        public static void BeginInvoke(this System.Windows.Threading.Dispatcher dispatcher, System.Action action)
        {
            dispatcher.BeginInvoke(action);
        }

        public static void BeginInvoke(this System.Windows.Threading.Dispatcher dispatcher, System.Action action, System.Windows.Threading.DispatcherPriority priority)
        {
            dispatcher.BeginInvoke(action, priority);
        }

        public static void Invoke(this System.Windows.Threading.Dispatcher dispatcher, System.Action action)
        {
            dispatcher.Invoke((Delegate)action);
        }


        public static void Invoke(this System.Windows.Threading.Dispatcher dispatcher, System.Action action, System.Windows.Threading.DispatcherPriority priority)
        {
            dispatcher.Invoke((Delegate)action, priority);
        }


        public static T Invoke<T>(this System.Windows.Threading.Dispatcher dispatcher, Func<T> action)
        {
            // The Delegate-based Invoke returns object, which is cast back to T here.
            return (T)dispatcher.Invoke((Delegate)action);
        }


        public static T Invoke<T>(this System.Windows.Threading.Dispatcher dispatcher, Func<T> action, System.Windows.Threading.DispatcherPriority priority)
        {
            return (T)dispatcher.Invoke((Delegate)action, priority);
        }
    }
}
