/*
 * Holds a shared string constant used as the profile picture key.
 */
namespace Eldalor.DevStore
{
	public class UserProfileTags
	{
		public const string Picture = "profile:Picture";
	}
}
