/*
 * Base for entities keyed by a comparable Id that the database generates on insert.
 */
using System;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Domain
{
	public abstract class Entity<TId>
			: IIdentifiable<TId>
			where TId : IComparable
	{
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		public virtual TId Id { get; set; }
	}
}
