/*
 * Contract whose single call runs a sign-in and returns an AppAuthentication.
 */
namespace Eldalor.DevStore.Client.Authentication
{
    internal interface ISignInDialogManager
    {
        AppAuthentication SignIn();
    }
}
