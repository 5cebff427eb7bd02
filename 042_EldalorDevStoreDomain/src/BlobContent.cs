/*
 * Holds a required byte payload, marked read-only in component metadata.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Domain
{
	public class BlobContent
	{
		[Required]
		[ReadOnly(true)]
		public virtual byte[] Payload { get; set; }
	}
}
