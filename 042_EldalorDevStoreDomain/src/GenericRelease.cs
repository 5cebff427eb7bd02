/*
 * A Release subtype that adds no members or behavior of its own.
 */
namespace Eldalor.DevStore.Domain
{
	public class GenericRelease : Release
	{

	}
}
