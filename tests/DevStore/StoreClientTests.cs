/*
 * Runs the store client against a local store service built from an in-memory catalogue of twenty
 * packs, one category, one review and a user EULA. The tests cover queries, paging, sorting,
 * downloads with progress, sign-in and sign-out, EULAs, purchases and failing replies. xUnit
 * builds a new instance for each test, so the constructor's catalogue, service, authentication
 * context and client are fresh each time. The package sited in Studio and the static port last for
 * the whole run. Tests that go through Locator reach the package's own client rather than the
 * client field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Services.Client;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Clide;
using Clide.Events;
using DevStoreService;
using Eldalor.DevStore;
using Eldalor.DevStore.Client;
using Eldalor.DevStore.Client.Authentication;
using Eldalor.DevStore.Client.Component;
using Eldalor.DevStore.Client.Infrastructure;
using Eldalor.DevStore.Domain;
using Microsoft.VisualStudio.ExtensionManager;
using Microsoft.VisualStudio.ExtensionManager.Implementation;
using Microsoft.VisualStudio.ExtensionManager.UI;
using Microsoft.VisualStudio.Shell.Interop;
using Newtonsoft.Json;
using Xunit;

namespace Tests.DevStore
{
    /// <summary>
    /// The store client against the store service stand-in, its address set in the client's configuration.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class StoreClientTests : IDisposable
    {
        /// <summary>The store package, sited once in a shell; its client is bound to the service's port.</summary>
        static readonly Lazy<ShellPackage> Studio = new Lazy<ShellPackage>(StoreShell.Site);
        /// <summary>
        /// Starts at 0 and afterwards holds the port the first service took, so each later service
        /// is opened on that same port and the package sited once keeps reaching it.
        /// </summary>
        static int port;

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
                // DownloadCount is i * 7 % 5, which repeats 2, 4, 1, 3, 0 every five packs, so
                // each count from 0 to 4 is shared by four packs and sorts by downloads have ties.
                // Version 1.i gives pack3 the version 1.3.
                catalogue.Products.Add(new Product { Id = Guid.NewGuid(), ExtensionId = "pack" + i, Name = "Pack " + i, DownloadCount = i * 7 % 5, Version = new EntityVersion("1." + i), CurrentRelease = release });
                // Each release's package is 100000 bytes counting 0 to 255 over and over.
                catalogue.Packages[release.Id] = Enumerable.Range(0, 100000).Select(b => (byte)b).ToArray();
            }

            catalogue.Categories.Add(new Category { Id = Guid.NewGuid(), Name = "Device packs" });
            catalogue.Reviews.Add(new ProductReview { Id = Guid.NewGuid(), ProductId = catalogue.Products[0].Id.ToString(), Title = "Works", Rating = 5 });
            catalogue.Eula = new Eula { Id = Guid.NewGuid(), Kind = (byte)EulaKind.User, Version = new EntityVersion("2.0"), Content = new Blob { Id = Guid.NewGuid() } };
            service = new StoreService(catalogue, port);
            port = service.Address.Port;
            // The configuration file beside the client assembly names the service's address;
            // Dispose deletes it again.
            File.WriteAllText(typeof(DevStoreClient).Assembly.Location + ".config",
                "<configuration><appSettings><add key=\"StoreAddress\" value=\"" + service.Address + "\" /></appSettings></configuration>");

            var host = new ClientHost();
            var http = new Eldalor.DevStore.Client.HttpClientFactory(host, context, host);
            var interactive = new InteractiveAuthenticationService(() => new AuthenticationClient(http), () => new SignInDialog(), new ClientHost(), http);
            // Emptied before the authentication service is made, so no token left by an earlier
            // test can sign this one in.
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
            // The service accepts the verifier that SignInDialog returns only once it knows this
            // code.
            service.SignInCode = SignInDialog.Code;
            Assert.True(authentication.Authenticate().Result);
        }

        /// <summary>The locator of the sited store package's environment.</summary>
        static Microsoft.Practices.ServiceLocation.IServiceLocator Locator => DevEnv.Get(Studio.Value.GetType().GUID).ServiceLocator;

        /// <summary>Signs the package's client in with the token that a sign-in left in the protected store.</summary>
        IDevStoreClient SignInStudio()
        {
            // The package's client is signed out first, so its Authenticate has to take the token
            // that SignIn has just stored.
            Locator.GetInstance<IAuthenticationService>().SignOut();
            SignIn();
            Assert.True(Locator.GetInstance<IAuthenticationService>().Authenticate().Result);
            return Locator.GetInstance<IDevStoreClient>();
        }

        [Fact]
        public void TheClientIsCreatedByItsPackagesHost()
        {
            // The first use of Studio.Value sites the package in StoreShell.
            var provider = (IServiceProvider)Studio.Value;

            // The package hands its client to the updates provider it serves.
            Assert.NotNull(provider.GetService(typeof(Eldalor.DevStore.Client.Notifications.SExtensionGalleryUpdatesNotificationProvider)));
            Assert.IsType<DevStoreClient>(Locator.GetInstance<IDevStoreClient>());
            // The package's own host answers here, not ClientHost, whose SKUs list only Pro.
            Assert.Equal(new[] { "IntegratedShell", "Pro" }, Locator.GetInstance<IDevStoreClientHost>().SKUs.Select(s => s.Key));
            Assert.Equal("Device packs", Locator.GetInstance<IDevStoreClient>().GetCategories().Single().Name);
        }

        [Fact]
        public void BrowsingIsSortedByDownloads()
        {
            // Descending downloads with ties: Enumerable.OrderByDescending is stable, so the
            // expected list keeps catalogue order within a tie and the service's query must do the
            // same.
            var mostDownloads = new ExpressionSortDescriptor<Product, int>("Most Downloads", x => x.DownloadCount, ListSortDirection.Descending);
            var node = new MarketTreeNode(null, new SortSource { CurrentSortDescriptor = mostDownloads }, MarketFilterKind.All, "All");
            Locator.ResolveDependencies(node);

            // The node's query of a page (its entries' view models name WPF images, which Mono lacks).
            var query = (IQueryable<Product>)typeof(MarketTreeNode).GetMethod("GetSortedExtensions", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(node, new object[] { node.DevStoreClient });
            Assert.Equal(catalogue.Products.OrderByDescending(p => p.DownloadCount).Take(15).Select(p => p.Name), query.Take(15).Execute().Select(p => p.Name));
        }

        [Fact]
        public void AReSortShowsOnlyThePageInTheNewOrder()
        {
            // Sorted first by downloads; the re-sort below must replace that page.
            var node = new PageNode(new SortSource { CurrentSortDescriptor = new ExpressionSortDescriptor<Product, int>("Most Downloads", x => x.DownloadCount, ListSortDirection.Descending) });
            Locator.ResolveDependencies(node);
            Assert.Equal(15, node.Extensions.Count);

            Assert.True(node.SortSelectionChanged(new ExpressionSortDescriptor<Product, string>("Name", x => x.Name, ListSortDirection.Ascending)));

            Assert.Equal(15, node.Extensions.Count);
            // Names sort as strings, so the first fifteen are Pack 1, Pack 10 to Pack 19, Pack 2,
            // Pack 20, Pack 3 and Pack 4.
            Assert.Equal(catalogue.Products.OrderBy(p => p.Name).Take(15).Select(p => p.Name), node.Page);
        }

        [Fact]
        public void TheUpdatesNodeListsAnOlderInstalledExtension()
        {
            var installed = (ExtensionManagerService)Locator.GetInstance<SVsExtensionManager>();
            // Installed through the package's extension manager, at version 1.0 against the
            // catalogue's 1.3, so pack3 is the only update.
            installed.Install(new InstalledExtension(new ExtensionHeader { Identifier = "pack3", Version = new Version(1, 0) }, "pack3"));
            var node = new MarketTreeNode(null, new SortSource(), MarketFilterKind.Updates, "Updates");
            Locator.ResolveDependencies(node);

            node.ShowCount();

            Assert.Equal("Updates (1)", node.Name);
            Assert.Same(installed, node.ExtensionManager);
        }

        [Fact]
        public void AFreeVsixIsDownloadedAndInstalled()
        {
            var release = new Release { Id = Guid.NewGuid(), Name = "Kit 2.0", ExtraBlobs = new List<Blob>() };
            var kit = new VsixProduct { Id = Guid.NewGuid(), ExtensionId = "kit", Name = "Kit", Version = new EntityVersion("2.0"), CurrentRelease = release };
            catalogue.Products.Add(kit);
            catalogue.Packages[release.Id] = Vsix("kit", "2.0");
            // Signed in through the package's client, whose download address this test then uses.
            var client = SignInStudio();

            // The entry's install steps (its view model names WPF images, which Mono lacks).
            Assert.IsType<VsixProduct>(client.GetProduct(kit.Id.ToString()));
            var file = Path.GetTempFileName();
            using (var web = new WebClient())
                web.DownloadFile(client.GetDownloadUrl(release.Id.ToString()), file);
            // The installer is handed the downloaded file as the gallery entry's download address.
            Assert.True(new ExtensionInstallDialog().DownloadAndInstallExtension(new VSGalleryEntry { DownloadUrl = file }, null));

            // The installed version comes from the manifest that Vsix wrote into the package.
            Assert.Equal(new Version(2, 0), extensions.GetInstalledExtension("kit").Header.Version);
        }

        [Fact]
        public void ProductsAndCategoriesArePagedAndSortedByTheService()
        {
            // Worked through: counts of 4 belong to Pack 12, 17, 2 and 7, and counts of 3 to Pack
            // 14, 19, 4 and 9. Skipping five drops those four and Pack 14, so the page is Pack 19,
            // Pack 4, Pack 9, then Pack 1 and Pack 11 of the 2s.
            var page = client.QueryProducts("Pack").OrderByDescending(p => p.DownloadCount).ThenBy(p => p.Name).Skip(5).Take(5).Execute();

            var expected = catalogue.Products.OrderByDescending(p => p.DownloadCount).ThenBy(p => p.Name).Skip(5).Take(5).Select(p => p.Name);
            Assert.Equal(expected, page.Select(p => p.Name));
            // TotalCount counts all twenty matches, not only the five on the page.
            Assert.Equal(20, page.TotalCount);
            Assert.Equal("Device packs", client.GetCategories().Single().Name);
        }

        [Fact]
        public void AProductsReviewsAndTheirCountAreRead()
        {
            var id = catalogue.Products[0].Id.ToString();

            Assert.Equal("Works", client.QueryReviews(id).Single().Title);
            // Only the first product has a review, so the second counts zero.
            Assert.Equal(1, client.QueryReviewsCount(id));
            Assert.Equal(0, client.QueryReviewsCount(catalogue.Products[1].Id.ToString()));
        }

        [Fact]
        public void UpdatesAreTheNewerVersionsOfInstalledExtensions()
        {
            extensions.Install(new InstalledExtension(new ExtensionHeader { Identifier = "pack3", Version = new Version(1, 0) }, "pack3"));
            // pack4 is installed at 1.4, the catalogue's own version, so it is no update; pack3 at
            // 1.0 is behind 1.3.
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
            // The constructor's client has to be signed in to get the product stream.
            SignIn();

            using (var progress = new ProgressStream(client.GetProductStream(release, CancellationToken.None)))
            {
                progress.Progress += (s, e) => reported.Add(e.Value);
                progress.CopyTo(copy);
            }

            Assert.Equal(catalogue.Packages[release.Id], copy.ToArray());
            Assert.True(reported.Count > 1);
            // The reports are running byte totals in several steps, and the last one is the full
            // 100000.
            Assert.Equal(100000, reported.Last());
        }

        [Fact]
        public void SignInKeepsTheTokenInTheProtectedStoreAndSignOutClearsIt()
        {
            SignIn();

            Assert.True(context.User.IsAuthenticated);
            Assert.True(context.User.IsOnline());
            // The token kept in the protected store is the signed-in user's SWT.
            Assert.Equal(context.User.GetSwt(), new ProtectedStore().Retrieve());

            client.SignOut();

            Assert.False(client.IsAuthenticated);
            Assert.Null(new ProtectedStore().Retrieve());
        }

        [Fact]
        public void ASignInTakesTheClientTheContainerMakes()
        {
            service.SignInCode = SignInDialog.Code;
            // Both the client factory and the HTTP client factory come from the package's
            // container rather than from this test.
            var interactive = new InteractiveAuthenticationService(Locator.GetInstance<Func<IAuthenticationClient>>(), () => new SignInDialog(), new ClientHost(), Locator.GetInstance<IHttpClientFactory>());

            Assert.True(interactive.Authenticate().IsAuthenticated);
        }

        [Fact]
        public void TheEulaIsCurrentOnlyOnceAccepted()
        {
            SignIn();

            // The user has not yet accepted the catalogue's EULA.
            Assert.False(client.Me.HasCurrentEula(EulaKind.User));
            var eula = client.Eulas.GetCurrent(EulaKind.User);
            Assert.Equal(catalogue.Eula.Id, eula.Id);

            client.Eulas.Accept(eula);

            Assert.True(client.Me.HasCurrentEula(EulaKind.User));
        }

        [Fact]
        public void APurchaseIsAnsweredUnpaid()
        {
            var release = catalogue.Products[0].CurrentRelease;
            // A price makes the first release paid; this changes only this test's catalogue.
            release.FullPrice = 25m;
            var client = SignInStudio();
            string message;
            Assert.True(client.CanPurchase(release, out message));

            // The confirm dialog's context: it checks out with the store's payment option, or closes.
            var confirm = Locator.GetInstance<ConfirmPurchaseViewModel>();
            Assert.StartsWith(service.Address + "payments/checkout?", confirm.PaymentOptions.Single().Url);
            var view = new View();
            // Closing the dialog sets the view's DialogResult to false.
            confirm.CloseDialogCommand.Execute(view);
            Assert.False(view.DialogResult);

            var refused = Assert.Throws<DataServiceClientException>(() => client.Purchase(release));
            Assert.Equal((int)HttpStatusCode.PaymentRequired, refused.StatusCode);
            // An unpaid release refuses both the purchase and the download address with 402.
            Assert.Equal(HttpStatusCode.PaymentRequired, Assert.Throws<HttpEntityException>(() => client.GetDownloadUrl(release.Id.ToString())).Response.StatusCode);
        }

        [Fact]
        public void APaidReleaseIsRefusedOnDownload()
        {
            var release = catalogue.Products[0].CurrentRelease;
            release.FullPrice = 25m;
            // Before sign-in the paid download is refused with 401, and after sign-in with 402 and
            // the service's message.
            Assert.Equal((int)HttpStatusCode.Unauthorized, Assert.Throws<DataServiceClientException>(() => client.GetProductStream(release, CancellationToken.None)).StatusCode);
            SignIn();

            var refused = Assert.Throws<DataServiceClientException>(() => client.GetProductStream(release, CancellationToken.None));
            Assert.Equal((int)HttpStatusCode.PaymentRequired, refused.StatusCode);
            Assert.Equal("Payment required.", refused.Message);
        }

        [Fact]
        public void ARefusedRequestAndAMalformedReplyFail()
        {
            // Without a sign-in the request is refused with 401, and Authenticate answers false on
            // its own.
            var refused = Assert.Throws<HttpEntityException>(() => client.Me.HasCurrentEula(EulaKind.User));
            Assert.Equal(HttpStatusCode.Unauthorized, refused.Response.StatusCode);
            Assert.False(authentication.Authenticate().Result);

            // From here on the service answers this path with a malformed body, so reading the
            // product throws a JSON exception.
            service.Malformed = "/products/info";
            Assert.ThrowsAny<JsonException>(() => client.GetProduct(catalogue.Products[0].Id.ToString()));
        }

        /// <summary>A VSIX package with its manifest.</summary>
        static byte[] Vsix(string id, string version)
        {
            var package = new MemoryStream();
            // Disposing the archive writes the zip's directory and closes the MemoryStream;
            // ToArray still works on a closed MemoryStream, so it must come after the archive is
            // disposed.
            using (var zip = new ZipArchive(package, ZipArchiveMode.Create))
            using (var manifest = new StreamWriter(zip.CreateEntry("extension.vsixmanifest").Open()))
                manifest.Write("<PackageManifest><Metadata><Identity Id=\"" + id + "\" Version=\"" + version + "\" Publisher=\"Kits\" /></Metadata></PackageManifest>");
            return package.ToArray();
        }

        class SortSource : IVsSortDataDescriptorSource
        {
            public ExpressionSortDescriptor CurrentSortDescriptor { get; set; }

            /// <summary>
            /// Gives the current sort descriptor; there is no list of descriptors.
            /// </summary>
            public IList<Microsoft.VisualStudio.ExtensionsExplorer.IVsSortDescriptor> SortDescriptors => null;
        }

        /// <summary>
        /// A market node on the calling thread that notes the products of the page it shows; the page's
        /// entries stay empty (their view models name WPF images, which Mono lacks).
        /// </summary>
        class PageNode : MarketTreeNode
        {
            public PageNode(SortSource sortData) : base(null, sortData, MarketFilterKind.All, "All")
            {
            }

            public IEnumerable<string> Page { get; private set; }

            /// <summary>
            /// ClientHost runs each action at once on the calling thread, so the node loads its
            /// pages synchronously inside the test.
            /// </summary>
            public override IUIThread UIThread => new ClientHost();

            protected override ICollection<VsExtensionViewModel> GetExtensionsPage(int pageNumber)
            {
                var query = (IQueryable<Product>)typeof(MarketTreeNode).GetMethod("GetSortedExtensions", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, new object[] { DevStoreClient });
                // Pages are counted from 1: page 1 skips 0 products and page 2 skips 15.
                Page = query.Skip(pageNumber * 15 - 15).Take(15).Execute().Select(p => p.Name).ToList();
                // Only the count is kept; the entries themselves are never built.
                return new Entries { Count = Page.Count() };
            }
        }

        /// <summary>A page of empty entries, enumerated as the node adds a page's entries to those it shows.</summary>
        class Entries : ICollection<VsExtensionViewModel>, IEnumerable<Microsoft.VisualStudio.ExtensionsExplorer.IVsExtension>
        {
            public int Count { get; set; }

            public bool IsReadOnly => true;

            /// <summary>
            /// Enumerated as IVsExtension, the page yields Count null entries.
            /// </summary>
            public IEnumerator<Microsoft.VisualStudio.ExtensionsExplorer.IVsExtension> GetEnumerator() => Enumerable.Repeat<Microsoft.VisualStudio.ExtensionsExplorer.IVsExtension>(null, Count).GetEnumerator();

            /// <summary>
            /// Enumerating as VsExtensionViewModel throws, and the non-generic enumerator goes
            /// through the IVsExtension one.
            /// </summary>
            IEnumerator<VsExtensionViewModel> IEnumerable<VsExtensionViewModel>.GetEnumerator() => throw new NotSupportedException();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

            public void Add(VsExtensionViewModel item) => throw new NotSupportedException();

            public void Clear() => throw new NotSupportedException();

            public bool Contains(VsExtensionViewModel item) => false;

            public void CopyTo(VsExtensionViewModel[] array, int arrayIndex) => throw new NotSupportedException();

            public bool Remove(VsExtensionViewModel item) => false;
        }

        class View : IDialogWindow
        {
            public object DataContext { get; set; }
            public bool? DialogResult { get; set; }
            /// <summary>
            /// Nothing is shown; the answer is whatever the close command left in DialogResult.
            /// </summary>
            public bool? ShowDialog() => DialogResult;
            public void Close() { }
        }

        /// <summary>
        /// The shell that sites the store package (it does not run here): its activity log, shell
        /// properties (a Professional edition), settings and extension manager. A service answers
        /// S_OK with empty results, but what is given.
        /// </summary>
        class StoreShell : Microsoft.VisualStudio.OLE.Interop.IServiceProvider
        {
            /// <summary>
            /// Keyed by the GUID of the service type the package asks for.
            /// </summary>
            readonly Dictionary<Guid, object> services = new Dictionary<Guid, object>();

            public static ShellPackage Site()
            {
                var shell = new StoreShell();
                shell.services[typeof(SVsActivityLog).GUID] = Fake<IVsActivityLog>();
                // Every out value of GetProperty is this number, whatever the property asked for.
                shell.services[typeof(IVsShell).GUID] = Fake<IVsShell>(new Dictionary<string, object> { { "GetProperty", 2000 } });
                shell.services[typeof(SVsSettingsManager).GUID] = Fake<IVsSettingsManager>(new Dictionary<string, object> { { "GetReadOnlySettingsStore", Fake<IVsSettingsStore>() } });
                // The package's extension manager is a real ExtensionManagerService, the one the
                // updates test installs into.
                shell.services[typeof(SVsExtensionManager).GUID] = new ExtensionManagerService();
                var package = new ShellPackage();
                ((IVsPackage)package).SetSite(shell);
                return package;
            }

            public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
            {
                object service;
                // The requested interface is ignored and the object's IUnknown pointer is
                // returned; an unknown service gives a null pointer.
                ppvObject = services.TryGetValue(guidService, out service) ? Marshal.GetIUnknownForObject(service) : IntPtr.Zero;
                // Answers E_NOINTERFACE for a service not registered, and S_OK otherwise.
                return service == null ? unchecked((int)0x80004002) : 0;
            }

            static T Fake<T>(Dictionary<string, object> outs = null)
            {
                // The transparent proxy implements T and sends each call to Service.Invoke.
                return (T)new Service(typeof(T), outs ?? new Dictionary<string, object>()).GetTransparentProxy();
            }

            class Service : RealProxy
            {
                readonly Dictionary<string, object> outs;

                public Service(Type type, Dictionary<string, object> outs) : base(type)
                {
                    this.outs = outs;
                }

                public override IMessage Invoke(IMessage message)
                {
                    var call = (IMethodCallMessage)message;
                    var args = call.Args;
                    foreach (var parameter in call.MethodBase.GetParameters().Where(p => p.IsOut))
                    {
                        var type = parameter.ParameterType.GetElementType();
                        object value;
                        // Each out parameter takes the value listed under the method's name, or
                        // else the default of its type: zero for value types, null for the rest.
                        args[parameter.Position] = outs.TryGetValue(call.MethodName, out value) ? value : type.IsValueType ? Activator.CreateInstance(type) : null;
                    }
                    // The return value is 0, S_OK for methods that return an HRESULT, and the
                    // filled arguments go back as the out values.
                    return new ReturnMessage(0, args, args.Length, call.LogicalCallContext, call);
                }
            }
        }

        /// <summary>The user's part in the sign-in dialog: the verification code the web page gave.</summary>
        class SignInDialog : ISignInDialogManager
        {
            public const string Code = "verified-4711";

            public AppAuthentication SignIn()
            {
                // The verifier expires five minutes from now, given in Unix seconds.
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

            /// <summary>
            /// Runs the action at once on the calling thread.
            /// </summary>
            public void Invoke(Action action) => action();

            public bool IsInitialized => false;

            /// <summary>
            /// The empty handler lets the event be raised with no subscriber; the shell reports
            /// itself as not yet initialized.
            /// </summary>
            public event EventHandler Initialized = delegate { };
        }
    }
}
