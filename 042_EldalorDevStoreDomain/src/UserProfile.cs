/*
 * A User subtype with no members of its own; ProductReview.Author refers to it.
 */
namespace Eldalor.DevStore.Domain
{
    public class UserProfile: User
    {
    }
}
