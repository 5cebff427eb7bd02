/*
 * Builds the consent address from AppInformation and reads the sign-in outcome from a page title.
 * A title without "code=" means no outcome yet. A title with "code=" that also contains
 * "user_denied" records an authorization error. Otherwise the code and expiry are copied into
 * AppInformation.AuthInfo.
 */
namespace Eldalor.DevStore.Client.Authentication
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;

    /// <summary>
    /// Provides Wrap protocol helper methods.
    /// </summary>
    internal static class WrapProtocolHelper
    {
        /// <summary>
        /// Titles are split on spaces into tokens such as "code=..." and "exp=...".
        /// </summary>
        private static readonly char[] WrapVerifierTitleSeparator2 = new[] { ' ' };

        /// <summary>
        /// Builds the consent URL.
        /// </summary>
        /// <param name="appInfo">The app information.</param>
        /// <returns></returns>
        internal static string BuildConsentUrl(AppInformation appInfo)
        {
            return appInfo.ConsentUrl.ToString();
        }

        internal static bool GetAuthInfoFromTitle(string titleValue, AppInformation appInfo)
        {
            var indexOfCode = titleValue.IndexOf("code=");
            if (indexOfCode == -1)
            {
                return false;
            }

            // Denial is checked only after "code=" has been found anywhere in the title.
            if (titleValue.Contains("user_denied"))
            {
                appInfo.AuthInfo.Error = new AuthorizationException();
                return true;
            }
            else
            {
                string[] titleParts = titleValue.Split(WrapVerifierTitleSeparator2, StringSplitOptions.RemoveEmptyEntries);
                // First throws if no space-separated token starts with "code=" or "exp=", and that
                // exception goes to the caller.
                appInfo.AuthInfo.ClientVerifier = titleParts.Where(v => v.StartsWith("code=")).Select(v => v.Substring("code=".Length)).First();
                var time = titleParts.Where(v => v.StartsWith("exp=")).Select(v => v.Substring("exp=".Length)).First();
                 
                // For the token "exp=t:3600;z", time is "t:3600;z"; splitting on ';' gives
                // "t:3600", splitting on ':' gives "3600", so ExpiresOn is 3600.
                appInfo.AuthInfo.ExpiresOn = long.Parse(time.Split(';')[0].Split(':')[1].Trim());
                return true;
            }
        }
    }
}
