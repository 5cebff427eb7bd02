/// <summary>
/// Two empty classes, one plain and one generic, each with only a parameterless constructor.
/// </summary>
class ValueEventArgs
{
	public ValueEventArgs()
	{ }
}

class ValueEventArgs<T>
{
	public ValueEventArgs()
	{ }
}
