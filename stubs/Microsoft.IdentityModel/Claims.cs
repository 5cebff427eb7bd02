// Stand-in for the claims-based identity library (outside code, not served by any registry):
// an identity made of claims (type and value), as the store client signs in and reads its token.
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace Microsoft.IdentityModel.Claims
{
    public class Claim
    {
        public Claim(string claimType, string value)
        {
            ClaimType = claimType;
            Value = value;
        }

        public string ClaimType { get; private set; }

        public string Value { get; private set; }
    }

    public interface IClaimsIdentity : IIdentity
    {
        IList<Claim> Claims { get; }

        IClaimsIdentity Copy();
    }

    public class ClaimsIdentity : IClaimsIdentity
    {
        /// <summary>The identity of nobody: no claims, not authenticated.</summary>
        public static IClaimsIdentity AnonymousIdentity
        {
            get { return new ClaimsIdentity(Enumerable.Empty<Claim>()); }
        }

        public ClaimsIdentity(IEnumerable<Claim> claims)
            : this(claims, null)
        {
        }

        public ClaimsIdentity(IEnumerable<Claim> claims, string authenticationType)
        {
            Claims = claims.ToList();
            AuthenticationType = authenticationType;
            NameClaimType = System.Security.Claims.ClaimTypes.Name;
            RoleClaimType = System.Security.Claims.ClaimTypes.Role;
        }

        public IList<Claim> Claims { get; private set; }

        public string NameClaimType { get; set; }

        public string RoleClaimType { get; set; }

        public string AuthenticationType { get; private set; }

        /// <summary>An identity that carries claims was issued by a sign-in; one without is anonymous.</summary>
        public bool IsAuthenticated
        {
            get { return !string.IsNullOrEmpty(AuthenticationType) || Claims.Count > 0; }
        }

        /// <summary>The value of the first name claim, or null.</summary>
        public string Name
        {
            get { return Claims.Where(c => c.ClaimType == NameClaimType).Select(c => c.Value).FirstOrDefault(); }
        }

        public IClaimsIdentity Copy()
        {
            return new ClaimsIdentity(Claims.Select(c => new Claim(c.ClaimType, c.Value)), AuthenticationType)
            {
                NameClaimType = NameClaimType,
                RoleClaimType = RoleClaimType
            };
        }
    }
}
