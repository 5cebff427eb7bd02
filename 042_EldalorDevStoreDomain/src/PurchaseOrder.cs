/*
 * Pairs a release id with the price to charge for it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Domain
{
	public class PurchaseOrder
	{
		[Required]
		public virtual Guid ReleaseId { get; set; }
		[Required]
		public virtual decimal Price { get; set; }
	}
}
