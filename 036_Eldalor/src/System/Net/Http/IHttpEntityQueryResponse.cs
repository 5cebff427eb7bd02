using System.Collections.Generic;

namespace System.Net.Http
{
	/// <summary>
	/// Response of an http entity query execution.
	/// </summary>
	/// <remarks>
	/// This interface returns not only the result of the query but also the
	/// response, to access headers and other information.
	/// </remarks>
	internal interface IHttpEntityQueryResponse<T> : IEnumerable<T>
	{
		HttpResponseMessage Response { get; }
		/// <summary>
		/// Nullable, so callers must handle a missing count; in-memory responses always set it.
		/// </summary>
		long? TotalCount { get; }
	}
}
