/*
 * Holds a country's Name, Id, ThreeLetter and Number as strings, each required by validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Domain
{
	public class Country
	{
		[Required]
		public virtual string Name { get; set; }
		[Required]
		public virtual string Id { get; set; }
		[Required]
		public virtual string ThreeLetter { get; set; }
		[Required]
		public virtual string Number { get; set; }
	}
}
