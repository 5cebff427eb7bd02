/*
 * Names a category; its subcategories sit in an unmapped list that is never persisted.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Domain
{
	public class Category : AggregateRoot
	{
		public Category()
		{
			// Starts empty so callers can add children without a null check.
			this.ClientSubCategories = new List<Category>();
		}
		[NotMapped]
		public virtual List<Category> ClientSubCategories { get; set; }
		[Required]
		public virtual string Name { get; set; }
		public virtual string HierarchyId { get; set; }
	}
}
