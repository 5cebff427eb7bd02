namespace System.Net.Http
{
	/// <summary>
	/// Supported serialization formats.
	/// </summary>
	/// <remarks>
	/// There's no advantage in serializing as Bson, because the data must be buffered
	/// before serializating over the network, so it doesn't buy any optimizations.
	/// </remarks>
	internal enum JsonNetFormat
	{
		Json,
		Bson
	}
}
