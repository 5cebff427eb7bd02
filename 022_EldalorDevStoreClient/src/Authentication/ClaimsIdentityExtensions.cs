using System.Linq;
using Microsoft.IdentityModel.Claims;

namespace Eldalor.DevStore.Client.Authentication
{
    /// <summary>
    /// Online status is a claim; both methods return a new identity and leave the input unchanged.
    /// </summary>
    public static class ClaimsIdentityExtensions
    {
        /// <summary>
        /// Creates a copy of the supplied <paramref name="identity"/> and marks it as online if it is not already.
        /// </summary>
        /// <param name="identity">The identity to promote to online.</param>
        /// <returns>The online identity.</returns>
        public static IClaimsIdentity CreateOnline(this IClaimsIdentity identity)
        {
            if (identity.IsOnline())
            {
                return identity.Copy();
            }
            else
            {
                // Union removes duplicate claims; the marker claim value "true" is what marks the
                // identity online.
                return new ClaimsIdentity(identity.Claims.Union(new[] { new Claim("http://www.wovs.com/schemas/isOnline", "true") }));
            }
        }

        /// <summary>
        /// Creates a copy of the supplied <paramref name="identity"/> and marks it as offline if it is not already.
        /// </summary>
        /// <param name="identity">The identity to place offline.</param>
        /// <returns>The offline identity.</returns>
        public static IClaimsIdentity CreateOffline(this IClaimsIdentity identity)
        {
            if (!identity.IsOnline())
            {
                return identity.Copy();
            }
            else
            {
                // Removes every claim of the online type, whatever its value.
                return new ClaimsIdentity(identity.Claims.Where(x => x.ClaimType != "http://www.wovs.com/schemas/isOnline"));
            }
        }
    }
}
