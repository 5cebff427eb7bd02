using System.Linq;

namespace System.Net.Http
{
	/// <summary>
	/// IQueryable that can be directly executed and returns a response.
	/// </summary>
	internal interface IHttpEntityQuery<T> : IQueryable<T>
	{
		/// <summary>
		/// QueryableExtension.Execute calls this instead of buffering the query with ToList.
		/// </summary>
		IHttpEntityQueryResponse<T> Execute();
	}
}
