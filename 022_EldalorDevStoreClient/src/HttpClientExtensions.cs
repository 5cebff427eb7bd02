using ObvaFen.Services.Interfaces;
using Microsoft.IdentityModel.Claims;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Permissions;

namespace Eldalor.DevStore.Client
{
    /// <summary>
    /// Contains extension methods for the HttpClient class.
    /// </summary>
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Adds a simple web token based authentication header to the DefaultRequestHeaders.
        /// </summary>
        /// <param name="httpClient">The <see cref="HttpClient"/> whose DefaultRequestHeaders to update.</param>
        /// <param name="simpleWebToken">The authentication token to use in the Authorization header.</param>
        public static void AddAuthenticationHeader(this HttpClient httpClient, string simpleWebToken)
        {
            // A null or empty token is rejected before the headers are touched.
            Guard.NotNullOrEmpty(() => simpleWebToken, simpleWebToken);

            // This replaces any existing Authorization header for all later requests sent from
            // this client.
            httpClient.DefaultRequestHeaders.Authorization = DevStore.Authentication.SimpleWebToken.BuildAuthenticationHeader(simpleWebToken);
        }

        /// <summary>
        /// Removes the authentication header.
        /// </summary>
        /// <param name="httpClient">The <see cref="HttpClient"/> to update.</param>
        public static void RemoveAuthenticationHeader(this HttpClient httpClient)
        {
            // After this, requests from this client carry no Authorization header.
            httpClient.DefaultRequestHeaders.Authorization = null;
        }

        public static void AddAuthenticationHeader(this HttpClient httpClient, IClaimsIdentity identity)
        {
            // For an unauthenticated identity the headers are left alone, so any header set
            // earlier stays in place.
            if (identity.IsAuthenticated)
            {
                var swt = identity.GetSwt();
                
                AddAuthenticationHeader(httpClient, swt);
            }
        }
    }
}
