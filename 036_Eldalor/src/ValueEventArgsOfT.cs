using System;

/// <summary>
/// Strongly typed generic <see cref="EventArgs"/>.
/// </summary>
/// <typeparam name="T">The underlying data type.</typeparam>
public class ValueEventArgs<T> : EventArgs, IEquatable<ValueEventArgs<T>>
{
	private T value;

	/// <summary>
	/// Initializes a new instance of the <see cref="ValueEventArgs&lt;T&gt;"/> class.
	/// </summary>
	/// <param name="value">The value.</param>
	public ValueEventArgs(T value)
	{
		this.Value = value;
	}

	/// <summary>
	/// Gets or sets the value.
	/// </summary>
	/// <value>
	/// The value.
	/// </value>
	public virtual T Value
	{
		get { return value; }
		private set { this.value = value; }
	}

	/// <summary>
	/// Indicates whether the current object is equal to another object of the same type.
	/// </summary>
	/// <param name="other">An object to compare with this object.</param>
	/// <returns>
	/// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
	/// </returns>
	public bool Equals(ValueEventArgs<T> other)
	{
		// Binds to the private static overload below, not to object.Equals(object, object).
		return Equals(this, other);
	}

	/// <summary>
	/// Determines whether the specified object is equal to the current object.
	/// </summary>
	/// <param name="obj">The object to compare with the current object. </param>
	/// <returns>
	/// true if the specified object  is equal to the current object; otherwise, false.
	/// </returns>
	public override bool Equals(object obj)
	{
		return Equals(this, obj as ValueEventArgs<T>);
	}

	/// <summary>
	/// Rules: a null instance or a null Value is never equal to anything, not even to itself.
	/// </summary>
	private static bool Equals(ValueEventArgs<T> obj1, ValueEventArgs<T> obj2)
	{
		if (ReferenceEquals(null, obj1) || ReferenceEquals(null, obj2)) return false;
		if (ReferenceEquals(null, obj1.Value) || ReferenceEquals(null, obj2.Value)) return false;
		// Runtime types must match exactly, so a subclass instance never equals a base instance
		// holding the same value.
		if (obj1.GetType() != obj2.GetType()) return false;
		if (ReferenceEquals(obj1.Value, obj2.Value)) return true;
		return obj1.Value.Equals(obj2.Value);
	}
}
