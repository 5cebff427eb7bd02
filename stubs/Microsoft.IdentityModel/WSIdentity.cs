// Stand-in for the identity protocols namespace of the claims-based identity library (outside code,
// not served by any registry): the store client imports it and uses none of its types.
namespace Microsoft.IdentityModel.Protocols.WSIdentity
{
    internal static class NamespaceMarker
    {
    }
}
