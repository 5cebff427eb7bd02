/*
 * Runs any IQueryable and returns its results together with an HTTP response and a total count.
 * Queries that implement IHttpEntityQuery run their own Execute. Any other query is enumerated
 * into a list at once and wrapped in an in-memory response.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace System.Net.Http
{
	/// <summary>
	/// IQueryable extension for powerful WCF Data Services-like querying.
	/// </summary>
	internal static class QueryableExtension
	{
		public static IHttpEntityQueryResponse<T> Execute<T>(this IQueryable<T> query)
		{
			return query is IHttpEntityQuery<T> ?
				((IHttpEntityQuery<T>)query).Execute() :
				new InMemoryQueryResponse<T>(query.ToList());
		}

		/// <summary>
		/// In-memory query execution support.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		private class InMemoryQueryResponse<T> : IHttpEntityQueryResponse<T>
		{
			IList<T> result;

			public InMemoryQueryResponse(IList<T> result)
			{
				this.result = result;
			}

			public HttpResponseMessage Response
			{
				// A new OK response is built on each read, since no request was sent.
				get { return new HttpResponseMessage(HttpStatusCode.OK) { ReasonPhrase = "OK" }; }
			}

			public long? TotalCount
			{
				// The count of the materialized list, so a three-item list gives 3.
				get { return this.result.Count; }
			}

			public IEnumerator<T> GetEnumerator()
			{
				return result.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
	}
}
