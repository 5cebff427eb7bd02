/*
 * A state or region keyed by a string Id through IIdentifiable, with a required name and code and
 * an optional Country.
 */
namespace Eldalor.DevStore.Domain
{
	using System.ComponentModel.DataAnnotations;

	public class State : IIdentifiable<string>
	{
		[Required]
		public virtual string Name { get; set; }

		[Required]
		public string Id { get; set; }

		public virtual Country Country { get; set; }

		[Required]
		public virtual string Code { get; set; }

	}
}
