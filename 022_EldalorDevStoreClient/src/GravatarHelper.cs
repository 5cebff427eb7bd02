/*
 * Builds avatar URLs for the Gravatar service from a hashed email address, and checks whether an
 * avatar exists for a hash.
 */
namespace Eldalor.DevStore.Client
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Cache;
    using System.Net.Http;
    using System.Security.Cryptography;
    using System.Text;

    internal static class GravatarHelper
    {
        private const string URL_PAR_SIZE = "s={0}&";
        private const string URL_PAR_RATING = "r={0}&";
        private const string URL_PAR_DEFAULT = "d={0}";
        private const string URL_PAR_404 = "404";
        private const string GRAVATAR_URL_BASE = "http://www.gravatar.com/avatar/";

        /// <summary>
        /// Appends the hash and then "?". It adds s=size&amp; when size is positive and d=404 when
        /// return404 is set. So size 80 with the defaults gives "?s=80&amp;d=404", and size 0 with
        /// return404 false ends in a bare "?".
        /// </summary>
        public static Uri GetGravatarUrlForHash(string addressHash, int size = 0, bool return404=true)
        {
            StringBuilder urlBuilder = new StringBuilder(GRAVATAR_URL_BASE);
            urlBuilder.Append(addressHash);
            urlBuilder.Append("?");

            if (size > 0)
            {
                urlBuilder.AppendFormat(URL_PAR_SIZE, size);
            }

            if (return404)
            {
                urlBuilder.AppendFormat(URL_PAR_DEFAULT, URL_PAR_404);
            }

            return new Uri(urlBuilder.ToString());
        }

        public static string HashEmailAddress(string address)
        {
            // Trimming and lowercasing first make differently cased addresses hash alike. A blank
            // address returns null, and address itself must not be null. The MD5 digest comes back
            // as 32 lowercase hex characters.
            address = address.Trim().ToLowerInvariant();

            if (address.Length > 0)
            {
                var md5 = new MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(address));

                var sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }

                return sb.ToString().ToLower();
            }

            return null;
        }

        public static bool GravatarExistsForHash(string addressHash)
        {
            try
            {
                var uri = GetGravatarUrlForHash(addressHash);
                var wreq = WebRequest.Create(uri);
                // The URL asks for a 404 when no avatar exists and caching is off. A missing
                // avatar therefore makes GetResponse throw, and that or any other failure yields
                // false.
                wreq.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                
                using (var wres = (HttpWebResponse)wreq.GetResponse())
                {
                    return wres.StatusCode == HttpStatusCode.OK;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
