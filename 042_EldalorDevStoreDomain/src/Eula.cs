/*
 * Records a versioned agreement whose text is a Blob, with its creator, creation date, publish
 * flag and optional publish date.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Domain
{
	public class Eula : AggregateRoot
	{
		public Eula()
		{
		}

		[Required]
		public virtual Blob Content { get; set; }
		[Required]
		public virtual EntityVersion Version { get; set; }
		[Required]
		public virtual byte Kind { get; set; }
		[Required]
		public virtual bool Published { get; set; }
		[Required]
		public virtual UserProfile CreatedBy { get; set; }
		[Required]
		public virtual DateTime CreatedDate { get; set; }
		public virtual DateTime? PublishedDate { get; set; }

		public virtual string Url
		{
			get
			{
				// Builds a details path from the content's id, for example id 42 gives
				// "/Blobs/Details/42".
				return "/Blobs/Details/" + this.Content.Id.ToString();
			}
		}
	}
}
