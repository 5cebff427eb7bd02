/*
 * Reads values from an identity's claims by matching fixed claim-type URIs: an online flag, a
 * token string, and an expiration time converted through ToDateTimeFromEpoch.
 */
using Microsoft.IdentityModel.Claims;
using System;
using System.Linq;

namespace Eldalor.DevStore.Client
{
    public static class ClaimsIdentityExtensions
    {
        public static bool IsOnline(this IClaimsIdentity identity)
        {
            // Only the exact lowercase value "true" counts, so "True" gives false.
            return identity.Claims.Any(c => c.ClaimType == "http://www.wovs.com/schemas/isOnline" && c.Value == "true");
        }

        public static string GetSwt(this IClaimsIdentity identity)
        {
            // Gives null when the claim is absent.
            return identity.Claims.Where(c => c.ClaimType == "http://www.wovs.com/schemas/swt").Select(c => c.Value).FirstOrDefault();
        }

        public static DateTime GetExpiration(this IClaimsIdentity identity)
        {
            // Throws if the expiration claim is missing or its value is not numeric.
            return Convert.ToInt64(identity.Claims.First(c => c.ClaimType == "http://schemas.microsoft.com/ws/2008/06/identity/claims/expiration").Value).ToDateTimeFromEpoch();
        }
    }
}
