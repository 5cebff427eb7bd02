using System;

/// <summary>
/// Marks an unique identifiable entity of a type <typeparamref name="TId"/>, 
/// that may be deleted without physically removing the record.
/// </summary>
/// <typeparam name="TId">The type of the identifier.</typeparam>
interface IAggregateRoot<TId> : IIdentifiable<TId>
	where TId : IComparable
{
	/// <summary>
	/// Gets or sets whether this entity is marked as deleted.
	/// </summary>
	bool IsDeleted { get; set; }
}
