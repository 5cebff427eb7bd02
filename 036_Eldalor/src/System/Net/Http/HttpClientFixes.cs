namespace System.Net.Http
{
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    /// <summary>
    /// .NET 4.0/4.5 <see cref="HttpClient"/> fixes.
    /// </summary>
    public static class HttpClientFixes
    {
        /// <summary>
        /// Awaits a <see cref="Task{HttpResponseMessage}"/> and returns its result if successful, otherwise throws the exception.
        /// </summary>
        /// <param name="task">The task to await.</param>
        /// <returns>The result of the task.</returns>
        private static HttpResponseMessage GetResultOrThrows(Task<HttpResponseMessage> task)
        {
            // GetAwaiter().GetResult() rethrows the task's own exception, for example
            // HttpRequestException, or TaskCanceledException on timeout, instead of wrapping it in
            // AggregateException as .Result would. It blocks the caller until the response headers
            // arrive. A non-success status code does not throw, so callers must check the status
            // themselves.
            return task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Gets the async.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="requestUri">The request URI.</param>
        /// <returns>HttpResponseMessage.</returns>
        public static HttpResponseMessage Get(this HttpClient client, string requestUri)
        {
            // Each overload below blocks the calling thread until the request completes; calling
            // these from a thread the awaited continuation needs can deadlock.
            return GetResultOrThrows(client.GetAsync(requestUri));
        }

        /// <summary>
        /// Gets the async.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="requestUri">The request URI.</param>
        /// <returns>HttpResponseMessage.</returns>
        public static HttpResponseMessage Get(this HttpClient client, Uri requestUri)
        {
            return GetResultOrThrows(client.GetAsync(requestUri));
        }

        /// <summary>
        /// Deletes the async.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="requestUri">The request URI.</param>
        /// <returns>HttpResponseMessage.</returns>
        public static HttpResponseMessage Delete(this HttpClient client, Uri requestUri)
        {
            // Has a Uri overload only; there is no string form for Delete.
            return GetResultOrThrows(client.DeleteAsync(requestUri));
        }

        /// <summary>
        /// Posts the async.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="requestUri">The request URI.</param>
        /// <param name="content">The content.</param>
        /// <returns>HttpResponseMessage.</returns>
        public static HttpResponseMessage Post(this HttpClient client, string requestUri, HttpContent content)
        {
            // The content passed in belongs to the request; HttpClient may dispose it after
            // sending, so do not reuse it.
            return GetResultOrThrows(client.PostAsync(requestUri, content));
        }

        /// <summary>
        /// Posts the async.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="requestUri">The request URI.</param>
        /// <param name="content">The content.</param>
        /// <returns>HttpResponseMessage.</returns>
        public static HttpResponseMessage Post(this HttpClient client, Uri requestUri, HttpContent content)
        {
            return GetResultOrThrows(client.PostAsync(requestUri, content));
        }

        /// <summary>
        /// Puts the async.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="requestUri">The request URI.</param>
        /// <param name="content">The content.</param>
        /// <returns>HttpResponseMessage.</returns>
        public static HttpResponseMessage Put(this HttpClient client, string requestUri, HttpContent content)
        {
            return GetResultOrThrows(client.PutAsync(requestUri, content));
        }

        /// <summary>
        /// Puts the async.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="requestUri">The request URI.</param>
        /// <param name="content">The content.</param>
        /// <returns>HttpResponseMessage.</returns>
        public static HttpResponseMessage Put(this HttpClient client, Uri requestUri, HttpContent content)
        {
            return GetResultOrThrows(client.PutAsync(requestUri, content));
        }
    }
}
