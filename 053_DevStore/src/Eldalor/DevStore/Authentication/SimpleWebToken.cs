/*
 * Builds, parses, signs and validates a form-encoded token made of name=value pairs that ends with
 * ExpiresOn and an HMACSHA256 signature, and carries it in a "WRAP" authorization header. The
 * string-taking constructors split a received token into the claims dictionary and ExpiresOn. The
 * key-taking variant then checks the signature and expiry, throwing SecurityTokenException if
 * either fails. The issuing constructors take a key and claims, and ToString serializes and signs
 * them unless a received token string is held. ToClaimsIdentity turns the stored pairs into
 * claims, splitting comma-joined values back into separate claims.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Microsoft.IdentityModel.Claims;
using SecurityTokenException = System.IdentityModel.Tokens.SecurityTokenException;

namespace Eldalor.DevStore.Authentication
{
	public class SimpleWebToken
	{
		/// <summary>
		/// Claim type under which ToClaimsIdentity stores the raw token string, added only when the
		/// token was parsed from a string.
		/// </summary>
		public static string SwtClaimType = "http://www.wovs.com/schemas/swt";

		/// <summary>
		/// Prepended by NormalizeClaimType to every claim key that does not start with "http".
		/// </summary>
		private string _claimPrefix = "http://swt/claims/";
		private string _nameClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";
		private string _roleClaimType = "http://schemas.microsoft.com/ws/2008/06/identity/claims/role";
		private string _expirationClaimType = "http://schemas.microsoft.com/ws/2008/06/identity/claims/expiration";

		private const string expiresOnAttribute = "ExpiresOn";
		private const string hmacSHA256LabelAttribute = "HMACSHA256";

		/// <summary>
		/// Raw token as received; it stays null for tokens built from claims, so each ToString call
		/// on those signs afresh.
		/// </summary>
		private string token;
		private byte[] signingKey;

		/// <summary>
		/// default(DateTime) means unset; GetExpiresOn then substitutes now plus 30 minutes when
		/// signing.
		/// </summary>
		private DateTime expiresOn;

		/// <summary>
		/// Keys use the default case-sensitive comparer; repeated AddClaim values for one key are
		/// joined with commas.
		/// </summary>
		private readonly Dictionary<string, string> claims = new Dictionary<string, string>();

		public SimpleWebToken(string token)
		{
			this.token = token;
			// ParseToken throws ArgumentException on empty or malformed input, so a constructed
			// instance always holds parsed pairs.
			ParseToken(this.token);
		}

		public SimpleWebToken(string token, byte[] signingKey) : this(token)
		{
			SigningKey = signingKey;
			// Runs after parsing, so ExpiresOn is already set when expiry is checked.
			ValidateToken(SigningKey);
		}

		public SimpleWebToken(byte[] signingKey) : this(signingKey, null) { }

		/// <summary>
		/// No token string is kept here, so ToString will build and sign one with CreateToken.
		/// </summary>
		public SimpleWebToken(byte[] signingKey, Dictionary<string, string> claims)
		{
			SigningKey = signingKey;
			if (claims != null)
			{
				foreach (var each in claims)
					AddClaim(each.Key, each.Value);
			}
		}

		public virtual byte[] SigningKey
		{
			get { return signingKey; }
			set { signingKey = value; }
		}

		public virtual IEnumerable<KeyValuePair<string, string>> Claims
		{
			get { return claims; }
		}

		public virtual void AddClaim(string claimType, string value)
		{
			// An expiration claim goes only into ExpiresOn, never into the dictionary; long.Parse
			// throws on a non-numeric value.
			if (string.Equals(claimType, ExpirationClaimType, StringComparison.OrdinalIgnoreCase))
			{
				ExpiresOn = long.Parse(value).ToDateTimeFromEpoch();
				return;
			}

			string existingValue;
			if (claims.TryGetValue(claimType, out existingValue) == false)
			{
				claims.Add(claimType, value);
			}
			else
			{
				// Example: adding "a" then "b" under one type stores "a,b", and ToClaimsIdentity
				// splits it into two claims, so a value containing a comma is split as well.
				claims[claimType] = string.Format("{0},{1}", existingValue, value);
			}
		}

		public virtual string ClaimPrefix
		{
			get { return _claimPrefix; }
			set { _claimPrefix = value; }
		}

		public virtual string NameClaimType
		{
			get { return _nameClaimType; }
			set { _nameClaimType = value; }
		}

		public virtual string RoleClaimType
		{
			get { return _roleClaimType; }
			set { _roleClaimType = value; }
		}

		public virtual string ExpirationClaimType
		{
			get { return _expirationClaimType; }
			set { _expirationClaimType = value; }
		}

		public virtual DateTime ExpiresOn
		{
			get { return expiresOn; }
			set { expiresOn = value; }
		}

		public override string ToString()
		{
			// A parsed token is returned verbatim with its original signature, so later AddClaim
			// calls do not change it.
			if (!string.IsNullOrEmpty(token))
				return token;

			return CreateToken();
		}

		public virtual AuthenticationHeaderValue ToAuthenticationHeader()
		{
			return BuildAuthenticationHeader(ToString());
		}

		public virtual string ToAuthenticationHeaderString()
		{
			var header = ToAuthenticationHeader();
			return string.Format((header.Scheme + " " + header.Parameter));
		}

		public static AuthenticationHeaderValue BuildAuthenticationHeader(string token)
		{
			// The token is URL-encoded inside access_token="..."; GetTokenStringFromHeader
			// reverses both steps.
			return new AuthenticationHeaderValue("WRAP", string.Format("access_token=\"{0}\"", HttpUtility.UrlEncode(token)));
		}

		public virtual ClaimsIdentity ClaimsIdentity
		{
			get { return ToClaimsIdentity(); }
		}

		public virtual ClaimsIdentity ToClaimsIdentity()
		{
			return ToClaimsIdentity(ClaimPrefix, NameClaimType, RoleClaimType, ExpirationClaimType);
		}

		public virtual ClaimsIdentity ToClaimsIdentity(string claimPrefix, string nameClaimType, string roleClaimType, string expirationClaimType)
		{
			var claims = new List<Claim>();

			// Pairs keyed "ExpiresOn" are skipped because expiry is added once below from
			// ExpiresOn; a parsed HMACSHA256 pair is not skipped and becomes a claim.
			foreach (var item in Claims.Where(x => !expiresOnAttribute.Equals(x.Key, StringComparison.OrdinalIgnoreCase)))
			{
				// Example: "roles"="a,b" yields two claims of type ClaimPrefix + "roles".
				item.Value.Split(',').ToList().ForEach(v => claims.Add(new Claim(NormalizeClaimType(item.Key), v)));
			}

			// Added even when ExpiresOn was never set, using the epoch time of default(DateTime).
			claims.Add(new Claim(NormalizeClaimType(expirationClaimType), ExpiresOn.ToEpochTime().ToString()));

			if (token != null)
			{
				claims.Add(new Claim(SwtClaimType, token.ToString()));
			}

			var identity = new ClaimsIdentity(claims, "WRAP")
			{
				NameClaimType = nameClaimType,
				RoleClaimType = roleClaimType
			};

			return identity;
		}

		/// <summary>
		///     Validates the token with the expected signing key</summary>
		/// <param name="expectedSigningKey">
		///     The signing key that was supposed to be used to sign the token</param>
		/// <remarks>
		///     Will throw an <see cref="SecurityTokenException" /> if the token is expired or if the key is different.</remarks>
		public virtual void Validate(byte[] expectedSigningKey)
		{
			ValidateToken(expectedSigningKey);
		}

		private string NormalizeClaimType(string claimType)
		{
			// URI-like keys are kept as they are; "name" becomes ClaimPrefix + "name".
			if (claimType.StartsWith("http", StringComparison.OrdinalIgnoreCase))
				return claimType;

			return ClaimPrefix + claimType;
		}

		public static bool TryGetAndValidateFromHeader(AuthenticationHeaderValue header, byte[] signingKey, out SimpleWebToken token)
		{
			// Any failure, whether a parse error, a bad signature or expiry, returns false and
			// leaves token null.
			token = null;

			try
			{
				var tokenString = GetTokenStringFromHeader(header);
				if (!string.IsNullOrWhiteSpace(tokenString))
				{
					token = new SimpleWebToken(tokenString, signingKey);
					return true;
				}

				return false;
			}
			catch
			{
				return false;
			}
		}

		public static string GetTokenStringFromHeader(AuthenticationHeaderValue header)
		{
			if (header != null &&
				!string.IsNullOrWhiteSpace(header.Parameter) &&
				!string.IsNullOrWhiteSpace(header.Scheme) &&
				header.Scheme.Equals("WRAP", StringComparison.OrdinalIgnoreCase) &&
				header.Parameter.StartsWith("access_token=", StringComparison.OrdinalIgnoreCase))
			{
				var tokenString = header.Parameter.Substring("access_token=".Length);

				// Example: access_token="abc" leaves "\"abc\"" (length 5), which is trimmed to abc
				// and then URL-decoded.
				if (tokenString.Length > 2 && // must at least have the quotes and one char inside
					tokenString.IndexOf(' ') < 0 && // no blanks outside the quoted token
					tokenString[0] == '"' && tokenString[tokenString.Length - 1] == '"')
				{
					tokenString = tokenString.Substring(1, tokenString.Length - 2); // trim off the quotes
					tokenString = HttpUtility.UrlDecode(tokenString);
					return tokenString;
				}
			}

			return null;
		}

		public static bool TryValidate(string tokenString, byte[] signingKey, out SimpleWebToken token)
		{
			token = null;

			try
			{
				token = new SimpleWebToken(tokenString, signingKey);
				return true;
			}
			catch
			{
				return false;
			}
		}

		private string CreateToken()
		{
			var tokenBuilder = new StringBuilder();
			foreach (var claim in Claims.Where(e => !string.Equals(e.Key, ExpirationClaimType, StringComparison.OrdinalIgnoreCase)))
			{
				tokenBuilder.Append(claim.Key);
				tokenBuilder.Append('=');
				tokenBuilder.Append(claim.Value);
				tokenBuilder.Append('&');
			}

			// The signature covers everything up to and including ExpiresOn; the HMACSHA256 pair
			// must come last because IsHMACValid splits on "&HMACSHA256=".
			tokenBuilder.Append(expiresOnAttribute);
			tokenBuilder.Append("=");
			tokenBuilder.Append(GetExpiresOn());

			var signature = GenerateSignature(tokenBuilder.ToString(), SigningKey);

			tokenBuilder.Append("&");
			tokenBuilder.Append(hmacSHA256LabelAttribute);
			tokenBuilder.Append("=");
			tokenBuilder.Append(signature);

			var signedToken = tokenBuilder.ToString();
			return signedToken;
		}

		private long GetExpiresOn()
		{
			var utc = ExpiresOn;
			// An unset expiry is issued as 30 minutes from now.
			if (utc == default(DateTime))
			{
				utc = DateTime.UtcNow + TimeSpan.FromMinutes(30.0);
			}

			return utc.ToEpochTime();
		}

		private string GenerateSignature(string unsignedToken, byte[] signingKey)
		{
			using (var hmac = new HMACSHA256(signingKey))
			{
				var binaryHash = hmac.ComputeHash(Encoding.ASCII.GetBytes(unsignedToken));
				// Base64 and then URL-encoded, so the signature contains no raw '=' or '&' and can
				// sit inside the pair list; IsHMACValid recomputes this same form.
				var hash = HttpUtility.UrlEncode(Convert.ToBase64String(binaryHash));
				return hash;
			}
		}

		protected virtual void ParseToken(string token)
		{
			if (string.IsNullOrEmpty(token))
			{
				throw new ArgumentException();
			}

			// Empty pieces from "&&" or a trailing '&' are dropped; every remaining piece must
			// contain exactly one '='.
			var keyValues = token.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
			for (var i = 0; i < keyValues.Length; i++)
			{
				var formEncodedString = keyValues[i];
				var parts = formEncodedString.Split('=');
				if (parts.Length != 2)
				{
					throw new ArgumentException(
						"Invalid formEncodedstring - contains a name/value pair missing an = character",
						"token");
				}

				if (claims.ContainsKey(parts[0]))
				{
					throw new ArgumentException("Repeated name/value pair in form",
						"token");
				}

				// Both "ExpiresOn" and ExpirationClaimType set ExpiresOn and are not stored, so a
				// later one overwrites an earlier one without triggering the repeat check.
				if (string.Equals(expiresOnAttribute, parts[0], StringComparison.OrdinalIgnoreCase) ||
					string.Equals(ExpirationClaimType, parts[0], StringComparison.OrdinalIgnoreCase))
				{
					ExpiresOn = long.Parse(parts[1]).ToDateTimeFromEpoch();
				} else
				{
					claims.Add(parts[0], parts[1]);
				}
			}
		}

		private void ValidateToken(byte[] exptectedSigningKey)
		{
			if (!IsHMACValid(token, exptectedSigningKey))
			{
				throw new SecurityTokenException("Signature is invalid");
			}

			if (IsExpired())
			{
				throw new SecurityTokenException("Token is expired");
			}
		}

		private bool IsHMACValid(string swt, byte[] sha256HMACKey)
		{
			// Exactly two parts are required, so a missing or repeated "&HMACSHA256=" label fails;
			// the first part is the signed content.
			var swtWithSignature = swt.Split(new[] { string.Format("&{0}=", hmacSHA256LabelAttribute) }, StringSplitOptions.None);
			if (swtWithSignature == null || swtWithSignature.Length != 2)
			{
				return false;
			}

			using (var hmac = new HMACSHA256(sha256HMACKey))
			{
				var locallyHashedBytes = hmac.ComputeHash(Encoding.ASCII.GetBytes(swtWithSignature[0]));
				var locallyHashed = HttpUtility.UrlEncode(Convert.ToBase64String(locallyHashedBytes));

				return FixedTimeEquals(locallyHashed, swtWithSignature[1]);
			}
		}

		private static bool FixedTimeEquals(string left, string right)
		{
			if (left == null || right == null)
				return left == right;

			// A length mismatch seeds diff, so unequal strings fail, and the loop visits every
			// shared position without exiting early.
			var diff = left.Length ^ right.Length;
			for (var i = 0; i < left.Length && i < right.Length; i++)
			{
				diff |= left[i] ^ right[i];
			}

			return diff == 0;
		}

		private bool IsExpired()
		{
			try
			{
				// The token is expired only once UtcNow is strictly later than ExpiresOn.
				if (DateTime.UtcNow > ExpiresOn)
				{
					return true;
				}
			}
			catch (KeyNotFoundException)
			{
				throw new ArgumentException();
			}

			return false;
		}
	}
}
