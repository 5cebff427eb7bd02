namespace Eldalor.DevStore.Client.Authentication
{
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Protocols.WSIdentity;

    /// <summary>
    /// Interactive sign-in contract that returns the resulting claims identity.
    /// </summary>
    internal interface IInteractiveAuthenticationService
    {
        /// <summary>
        /// Performs an interactive client authentication by popping up the 
        /// browser window to authenticate at the Access Control Service.
        /// </summary>
        IClaimsIdentity Authenticate();
    }
}
