/*
 * An Entity Framework complex type: Data and the nullable Expiration are stored as columns of the
 * owning entity.
 */
namespace Eldalor.DevStore.Domain
{
	using System.ComponentModel.DataAnnotations;

	[ComplexType]
	public class Token
	{
		public virtual string Data { get; set; }

		public virtual long? Expiration { get; set; }
	}
}
