/*
 * Holds the store client's fixed settings: host and resource root URLs, a product query-string
 * length limit, a header name, a ping interval and a package id.
 */
using System;

namespace Eldalor.DevStore
{
    public static class Constants
    {
        public const int QueryProducts_MaxQueryStringLength = 15000;

        /// <summary>
        /// Each resource root below repeats these host strings as literal text rather than building
        /// on these constants, so changing a host means editing every line.
        /// </summary>
        public const string ApiHostUrl = "https://api.extstore.example/";
        public const string WebHostUrl = "http://gallery.extstore.example/";

        public const string DevStoreName = "Studio7ExtensionManager";
        public const string AuthenticationServiceRootUrl = "https://api.extstore.example/auth/";
        public const string ProductsResourceRootUrl = "https://api.extstore.example/products/";
        /// <summary>
        /// This root and the edit-profile page use plain http on the web host, while the API roots
        /// use https.
        /// </summary>
        public const string AuthenticationWebRootUrl = "http://gallery.extstore.example/OAuth/";
        public const string PaymentProcessorMetadataUrl = "https://api.extstore.example/PaymentProcessor.ashx?getCheckoutUrls=true";
        public const string PaymentsResourceRootUrl = "https://api.extstore.example/payments/";
        public const string EulaResourceRootUrl = "https://api.extstore.example/eula/";
        public const string BlobResourceRootUrl = "https://api.extstore.example/blobs/";
        public const string ProfileResourceRootUrl = "https://api.extstore.example/profile/";
        public const string ReviewsResourceRootUrl = "https://api.extstore.example/reviews/";

        /// <summary>
        /// TimeSpan cannot be a const, so this is static readonly.
        /// </summary>
        public static readonly TimeSpan PingInterval = TimeSpan.FromMinutes(1);

        public const string AppIdHeaderName = "App-Id";

        public const string Web_EditProfileUrl = "http://gallery.extstore.example/Profile/Edit";

        public const string VsixId = "Eldalor.DevStore";
    }
}
