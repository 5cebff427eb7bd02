/*
 * A product review entity: the author and rating are required, while ProductId and ReleaseVersion
 * are NotMapped, so Entity Framework neither stores nor loads them.
 */
namespace Eldalor.DevStore.Domain
{
	using System;
	using System.ComponentModel.DataAnnotations;

	public class ProductReview : AggregateRoot
	{
		public virtual string Title { get; set; }

		public virtual string Comment { get; set; }

		[Required]
		public virtual UserProfile Author { get; set; }

		[Required]
		public virtual byte Rating { get; set; }

		public virtual DateTime Date { get; set; }

		[NotMapped]
		public virtual string ProductId { get; set; }

		[NotMapped]
		public virtual EntityVersion ReleaseVersion { get; set; }
	}
}
