using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;

namespace System.Net.Http
{
    internal interface IHttpEntityQuery<T> : IQueryable<T>
    {
        /// <summary>
        /// Runs the query and returns the entities along with the raw response and total count.
        /// </summary>
        IHttpEntityQueryResponse<T> Execute();
    }

    internal interface IHttpEntityQueryResponse<T> : IEnumerable<T>
    {
        /// <summary>
        /// Gets the total count, according to X-Total-Count response header.
        /// </summary>
        long? TotalCount { get; }

        /// <summary>
        /// Gets the response that produced this query result.
        /// </summary>
        HttpResponseMessage Response { get; }
    }
}
