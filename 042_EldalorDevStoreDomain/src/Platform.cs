/*
 * Describes a platform by three required names of up to 256 characters and a required version
 * stored as EntityVersion columns.
 */
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Domain
{
	public class Platform : AggregateRoot
	{
		[Required]
		[StringLength(256)]
		public virtual string Name { get; set; }
		[Required]
		[StringLength(256)]
		public virtual string DisplayName { get; set; }
		[Required]
		[StringLength(256)]
		public virtual string FullName { get; set; }
		[Required]
		public virtual EntityVersion Version { get; set; }
	}
}
