namespace System.Net.Http
{
	/// <summary>
	/// Abstraction of a serialization format.
	/// </summary>
	internal interface IEntityFormatter
	{
		/// <summary>
		/// Content type of the format written by ToContent and read by FromContent.
		/// </summary>
		string ContentType { get; }
		T FromContent<T>(HttpContent content);
		HttpContent ToContent<T>(T entity);
	}
}
