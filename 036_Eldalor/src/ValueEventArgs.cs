/// <summary>
/// Extensions to create <see cref="ValueEventArgs{T}"/>.
/// </summary>
public static class ValueEventArgs
{
	/// <summary>
	/// Constructs a <see cref="ValueEventArgs{T}"/> over the source object.
	/// </summary>
	/// <typeparam name="T">The type of source value.</typeparam>
	/// <param name="data">The source data.</param>
	/// <returns>A new instance of <see cref="ValueEventArgs{T}"/> over the source object.</returns>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static ValueEventArgs<T> Create<T>(this T data)
	{
		// As an unconstrained extension this applies to every type; EditorBrowsable.Never keeps it
		// out of IntelliSense lists.
		return new ValueEventArgs<T>(data);
	}
}
