using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Clide;
using Clide.Events;
using DevStoreService;
using Eldalor.DevStore.Client;
using Eldalor.DevStore.Client.Authentication;
using Eldalor.DevStore.Client.Infrastructure;
using Eldalor.DevStore.Domain;
using Microsoft.VisualStudio.ExtensionManager.Implementation;
using Newtonsoft.Json;
using Xunit;

namespace Tests.DevStore
{
    /// <summary>
    /// The store client against the store service stand-in, its address set in the client's configuration.
    /// </summary>
    public class StoreClientTests : IDisposable
    {
        readonly Catalogue catalogue = new Catalogue();
        readonly StoreService service;
        readonly AuthenticationContext context = new AuthenticationContext(new AuthenticationServiceStatus());
        readonly ExtensionManagerService extensions = new ExtensionManagerService();
        readonly AuthenticationService authentication;
        readonly DevStoreClient client;

        public StoreClientTests()
        {
            for (var i = 1; i <= 20; i++)
            {
                var release = new Release { Id = Guid.NewGuid(), Name = "Pack " + i, ExtraBlobs = new List<Blob>() };
                catalogue.Products.Add(new Product { Id = Guid.NewGuid(), ExtensionId = "pack" + i, Name = "Pack " + i, DownloadCount = i * 7 % 5, Version = new EntityVersion("1." + i), CurrentRelease = release });
                catalogue.Packages[release.Id] = Enumerable.Range(0, 100000).Select(b => (byte)b).ToArray();
            }

            catalogue.Categories.Add(new Category { Id = Guid.NewGuid(), Name = "Device packs" });
            catalogue.Reviews.Add(new ProductReview { Id = Guid.NewGuid(), ProductId = catalogue.Products[0].Id.ToString(), Title = "Works", Rating = 5 });
            catalogue.Eula = new Eula { Id = Guid.NewGuid(), Kind = (byte)EulaKind.User, Version = new EntityVersion("2.0"), Content = new Blob { Id = Guid.NewGuid() } };
            service = new StoreService(catalogue);
            File.WriteAllText(typeof(DevStoreClient).Assembly.Location + ".config",
                "<configuration><appSettings><add key=\"StoreAddress\" value=\"" + service.Address + "\" /></appSettings></configuration>");

            var host = new ClientHost();
            var http = new Eldalor.DevStore.Client.HttpClientFactory(host, context, host);
            var interactive = new InteractiveAuthenticationService(() => new AuthenticationClient(http), () => new SignInDialog(), new ClientHost(), http);
            new ProtectedStore().Clear();
            authentication = new AuthenticationService(context, interactive, () => new AuthenticationClient(http), new ClientHost(), new ProtectedStore());
            client = new DevStoreClient(context, context, authentication, null, http, host, null, extensions, null, new EulasClient(context, http));
        }

        public void Dispose()
        {
            new ProtectedStore().Clear();
            File.Delete(typeof(DevStoreClient).Assembly.Location + ".config");
            service.Dispose();
        }

        void SignIn()
        {
            service.SignInCode = SignInDialog.Code;
            Assert.True(authentication.Authenticate().Result);
        }

        [Fact]
        public void ProductsAndCategoriesArePagedAndSortedByTheService()
        {
            var page = client.QueryProducts("Pack").OrderByDescending(p => p.DownloadCount).ThenBy(p => p.Name).Skip(5).Take(5).Execute();

            var expected = catalogue.Products.OrderByDescending(p => p.DownloadCount).ThenBy(p => p.Name).Skip(5).Take(5).Select(p => p.Name);
            Assert.Equal(expected, page.Select(p => p.Name));
            Assert.Equal(20, page.TotalCount);
            Assert.Equal("Device packs", client.GetCategories().Single().Name);
        }

        [Fact]
        public void AProductsReviewsAndTheirCountAreRead()
        {
            var id = catalogue.Products[0].Id.ToString();

            Assert.Equal("Works", client.QueryReviews(id).Single().Title);
            Assert.Equal(1, client.QueryReviewsCount(id));
            Assert.Equal(0, client.QueryReviewsCount(catalogue.Products[1].Id.ToString()));
        }

        [Fact]
        public void UpdatesAreTheNewerVersionsOfInstalledExtensions()
        {
            extensions.Install(new InstalledExtension(new ExtensionHeader { Identifier = "pack3", Version = new Version(1, 0) }, "pack3"));
            extensions.Install(new InstalledExtension(new ExtensionHeader { Identifier = "pack4", Version = new Version(1, 4) }, "pack4"));

            Assert.Equal(new[] { "pack3" }, client.QueryProductUpdates("").Select(p => p.ExtensionId));
            Assert.Equal(1, client.QueryProductUpdatesCount(""));
        }

        [Fact]
        public void AProductIsDownloadedWithProgress()
        {
            var release = catalogue.Products[2].CurrentRelease;
            var reported = new List<int>();
            var copy = new MemoryStream();

            using (var progress = new ProgressStream(client.GetProductStream(release, CancellationToken.None)))
            {
                progress.Progress += (s, e) => reported.Add(e.Value);
                progress.CopyTo(copy);
            }

            Assert.Equal(catalogue.Packages[release.Id], copy.ToArray());
            Assert.True(reported.Count > 1);
            Assert.Equal(100000, reported.Last());
        }

        [Fact]
        public void SignInKeepsTheTokenInTheProtectedStoreAndSignOutClearsIt()
        {
            SignIn();

            Assert.True(context.User.IsAuthenticated);
            Assert.True(context.User.IsOnline());
            Assert.Equal(context.User.GetSwt(), new ProtectedStore().Retrieve());

            client.SignOut();

            Assert.False(client.IsAuthenticated);
            Assert.Null(new ProtectedStore().Retrieve());
        }

        [Fact]
        public void TheEulaIsCurrentOnlyOnceAccepted()
        {
            SignIn();

            Assert.False(client.Me.HasCurrentEula(EulaKind.User));
            var eula = client.Eulas.GetCurrent(EulaKind.User);
            Assert.Equal(catalogue.Eula.Id, eula.Id);

            client.Eulas.Accept(eula);

            Assert.True(client.Me.HasCurrentEula(EulaKind.User));
        }

        [Fact]
        public void APurchaseIsRefusedAsUnpaid()
        {
            SignIn();
            var release = catalogue.Products[0].CurrentRelease;

            string message;
            Assert.False(client.CanPurchase(release, out message));
            Assert.Equal("Payment required.", message);
            var refused = Assert.Throws<DataServiceClientException>(() => client.Purchase(release));
            Assert.Equal((int)HttpStatusCode.PaymentRequired, refused.StatusCode);
        }

        [Fact]
        public void ARefusedRequestAndAMalformedReplyFail()
        {
            var refused = Assert.Throws<HttpEntityException>(() => client.Me.HasCurrentEula(EulaKind.User));
            Assert.Equal(HttpStatusCode.Unauthorized, refused.Response.StatusCode);
            Assert.False(authentication.Authenticate().Result);

            service.Malformed = "/products/info";
            Assert.ThrowsAny<JsonException>(() => client.GetProduct(catalogue.Products[0].Id.ToString()));
        }

        /// <summary>The user's part in the sign-in dialog: the verification code the web page gave.</summary>
        class SignInDialog : ISignInDialogManager
        {
            public const string Code = "verified-4711";

            public AppAuthentication SignIn()
            {
                return new AppAuthentication { ClientVerifier = Code, ExpiresOn = DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds() };
            }
        }

        /// <summary>The host the client runs in: its identity, a UI thread and a shell that is not yet up.</summary>
        class ClientHost : IDevStoreClientHost, IUIThread, IShellEvents
        {
            public string AppId => "studio";

            public List<KeyValuePair<string, string>> SKUs => new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("7.0", "Pro") };

            public string ProductVersion => "7.0";

            public string ClientVersion => "7.0";

            public void Invoke(Action action) => action();

            public bool IsInitialized => false;

            public event EventHandler Initialized = delegate { };
        }
    }
}
