using System.IO;
using System.Net.Http.Headers;

namespace System.Net.Http
{
    /// <summary>
    /// <see cref="HttpContent"/> extensions.
    /// </summary>
    public static class HttpContentFixes
    {
        /// <summary>
        /// Gets the content as a string.
        /// </summary>
        /// <param name="content">The HTTP content.</param>
        /// <returns>The string representation of the content.</returns>
        public static string ReadAsString(this HttpContent content)
        {
            // Blocks the calling thread until the whole body is read; failures surface wrapped in
            // AggregateException because of .Result.
            return content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Gets the content read stream.
        /// </summary>
        /// <param name="content">The HTTP content.</param>
        /// <returns>Stream of the content.</returns>
        public static Stream ContentReadStream(this HttpContent content)
        {
            // Also blocks until the stream is available, and wraps failures in AggregateException.
            return content.ReadAsStreamAsync().Result;
        }
    }
}
