/*
 * Contract for signing in with a verification code and expiration, and checking tokens.
 */
namespace Eldalor.DevStore.Client.Authentication
{
    internal interface IAuthenticationClient
    {
        string SignIn(string verificationCode, long expiration);
        bool IsValid(string token);
    }
}
