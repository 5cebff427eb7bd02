using System;

/// <summary>
/// Marks an unique identifiable entity of a type <typeparamref name="TId"/>.
/// </summary>
/// <typeparam name="TId">The type of the identifier.</typeparam>
interface IIdentifiable<TId>
	where TId : IComparable
{
	/// <summary>
	/// Gets or sets the unique identifier for this entity.
	/// </summary>
	TId Id { get; set; }
}
