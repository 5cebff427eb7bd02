/*
 * Describes a stored file by name, content type, length and tags, without holding its bytes
 * itself.
 */
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Domain
{
	public class Blob : AggregateRoot
	{
		[Required]
		[StringLength(255)]
		public virtual string Name { get; set; }
		[StringLength(60)]
		public virtual string ContentType { get; set; }
		public virtual long ContentLength { get; set; }
		public virtual string Tags { get; set; }
	}
}
