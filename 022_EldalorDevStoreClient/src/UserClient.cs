/*
 * Gives the signed-in user their store profile and settings, plus upload, avatar, review and EULA
 * calls over HTTP. Profile and Settings are fetched on first read and cached until Invalidate or
 * Refresh clears them. Every call builds a new client from the injected factory against a fixed
 * base address. Uploads wrap the source stream to report progress in whole percents, and each
 * write throws an Exception carrying the response body on a non-success status.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Eldalor.DevStore.Authentication;
using Eldalor.DevStore.Domain;
using Eldalor.DevStore.IO;
using Clide;

namespace Eldalor.DevStore.Client
{
    internal class UserClient : IUserClient
    {
        private const string ServiceResourcePath = "profile/";

        /// <summary>
        /// Cached results of the profile and settings reads; null means not loaded yet, so the next
        /// property read goes to the server.
        /// </summary>
        private Profile profile;
        private Domain.Settings settings;
        private IAuthenticationContext authenticationContext;
        private IDevStoreClient devStore;
        private IDialogWindowFactory dialogFactory;
        private IHttpClientFactory httpFactory;

        internal UserClient(IDevStoreClient devStore, IAuthenticationContext authenticationContext, IDialogWindowFactory dialogFactory, IHttpClientFactory httpFactory)
        {
            this.devStore = devStore;
            this.authenticationContext = authenticationContext;
            this.dialogFactory = dialogFactory;
            this.httpFactory = httpFactory;
        }

        /// <summary>
        /// Loads the profile on first access and returns the cached instance afterwards; a failing
        /// fetch leaves the cache null, so the next read tries again.
        /// </summary>
        public Profile Profile
        {
            get
            {
                if (this.profile == null)
                    this.profile = GetUserProfileFromServer();

                return this.profile;
            }
        }

        public Domain.Settings Settings
        {
            get
            {
                if (this.settings == null)
                    this.settings = GetSettingsFromServer();

                return this.settings;
            }
        }

        /// <summary>
        /// Drops both caches without any network call, so the next Profile or Settings read
        /// refetches.
        /// </summary>
        public void Invalidate()
        {
            this.profile = null;
            this.settings = null;
        }

        /// <summary>
        /// Reads the "me" resource; the authorization header is rebuilt from the authentication
        /// context's current user on every call, so a changed sign-in takes effect on the next
        /// fetch.
        /// </summary>
        private Profile GetUserProfileFromServer()
        {
            var client = this.httpFactory.CreateEntityClient("https://api.storefront.example/profile/");
            client.Http.DefaultRequestHeaders.Authorization = SimpleWebToken.BuildAuthenticationHeader(
                ClaimsIdentityExtensions.GetSwt(this.authenticationContext.User));

            return client.Get<Profile>("me");
        }

        private Domain.Settings GetSettingsFromServer()
        {
            var client = this.httpFactory.CreateEntityClient("https://api.storefront.example/profile/");
            client.Http.DefaultRequestHeaders.Authorization = SimpleWebToken.BuildAuthenticationHeader(
                ClaimsIdentityExtensions.GetSwt(this.authenticationContext.User));

            return client.Get<Domain.Settings>("settings");
        }

        public void UploadVsix(string filename, Action<double> progressAction)
        {
            using (var http = this.httpFactory.CreateClient("https://api.storefront.example/products/"))
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read))
            using (var progress = new ReadProgressStream(file, file.Length))
            {
                // Starts at -1 so the first progress event, even at 0%, is passed on; after that
                // only a change in the whole percent triggers the callback.
                var lastPercent = -1d;
                progress.Progress += (sender, args) =>
                {
                    var stream = (Stream)sender;
                    // Percent is floored to a whole number, e.g. position 51,200 of a 102,400-byte
                    // file gives 50, so many small reads collapse into one callback per percent.
                    var percent = Math.Floor(stream.Position * 100d / stream.Length);
                    if (percent != lastPercent)
                    {
                        lastPercent = percent;
                        progressAction(percent);
                    }
                };

                var content = new StreamContent(progress);
                // Sends the file as application/vsix with a filename parameter holding just the
                // file name, not the local path.
                content.Headers.ContentType = new MediaTypeHeaderValue("application/vsix");
                content.Headers.ContentType.Parameters.Add(new NameValueHeaderValue("filename", Path.GetFileName(filename)));

                // A non-success status becomes an Exception whose message is the response body
                // read as text.
                var response = HttpClientFixes.Post(http, "upload", content);
                if (!response.IsSuccessStatusCode)
                    throw new Exception(HttpContentFixes.ReadAsString(response.Content));
            }
        }

        public void ChangeImage(string filename, string contentType, Stream imageStream, Action<double> progressAction)
        {
            // 512,000 bytes is 500 × 1024, the 500 KB limit in the message; the check reads
            // Length, so the stream must support it, and it runs before any request is made.
            if (imageStream.Length > 512000L)
                throw new ArgumentException("The max size of the picture must be 500 KB");

            using (var http = this.httpFactory.CreateClient("https://api.storefront.example/profile/"))
            using (var progress = new ReadProgressStream(imageStream, imageStream.Length))
            {
                var lastPercent = -1d;
                progress.Progress += (sender, args) =>
                {
                    var stream = (Stream)sender;
                    var percent = Math.Floor(stream.Position * 100d / stream.Length);
                    if (percent != lastPercent)
                    {
                        lastPercent = percent;
                        progressAction(percent);
                    }
                };

                var content = new StreamContent(progress);
                content.Headers.ContentType = new MediaTypeHeaderValue(contentType);
                content.Headers.ContentType.Parameters.Add(new NameValueHeaderValue("filename", Path.GetFileName(filename)));

                var response = HttpClientFixes.Post(http, "image", content);
                if (!response.IsSuccessStatusCode)
                    throw new Exception(HttpContentFixes.ReadAsString(response.Content));
            }
        }

        public void ChangeGravatar(string gravatarHash)
        {
            using (var http = this.httpFactory.CreateClient("https://api.storefront.example/profile/"))
            {
                // The hash is sent as the raw ASCII bytes of the request body in a PUT to
                // "gravatar".
                var response = HttpClientFixes.Put(http, "gravatar", new ByteArrayContent(Encoding.ASCII.GetBytes(gravatarHash)));
                if (!response.IsSuccessStatusCode)
                    throw new Exception(HttpContentFixes.ReadAsString(response.Content));
            }
        }

        /// <summary>
        /// Unlike Invalidate, this reloads both values at once; if the profile fetch throws, both
        /// caches stay null, and if the settings fetch throws, only the profile is cached.
        /// </summary>
        public void Refresh()
        {
            Invalidate();
            this.profile = GetUserProfileFromServer();
            this.settings = GetSettingsFromServer();
        }

        public void PostReview(string productId, byte rating, string comment = null)
        {
            // The review is sent as JSON content in a POST to "new"; comment may be left null.
            var review = new ProductReview
            {
                ProductId = productId,
                Rating = rating,
                Comment = comment,
            };

            using (var http = this.httpFactory.CreateClient("https://api.storefront.example/reviews/"))
            {
                var response = HttpClientFixes.Post(http, "new", new JsonContent(review));
                if (!response.IsSuccessStatusCode)
                    throw new Exception(HttpContentFixes.ReadAsString(response.Content));
            }
        }

        public ProductReview GetReview(string productId)
        {
            var client = this.httpFactory.CreateEntityClient("https://api.storefront.example/");
            var review = client.Get<ProductReview>("reviews/my", productId);

            return review;
        }

        public bool HasCurrentEula(EulaKind kind)
        {
            var client = this.httpFactory.CreateEntityClient("https://api.storefront.example/eula/");
            // The enum name is lower-cased into the query, so a value named Example becomes
            // "has?kind=example"; the server's boolean answer is returned as is.
            var hasEula = client.Get<bool>(string.Format("has?kind={0}", kind.ToString().ToLower()));

            return hasEula;
        }
    }
}
