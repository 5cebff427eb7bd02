/*
 * Product subtype that adds nothing and keeps the base Kind, Other.
 */
namespace Eldalor.DevStore.Domain
{
	public class GenericProduct : Product
	{
	}
}
