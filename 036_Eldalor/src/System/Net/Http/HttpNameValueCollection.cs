using System.Runtime.Serialization;
using System.Web;

namespace System.Net.Http
{
	/// <summary>
	/// <see cref="NameValueCollection"/> that uses an ordinal ignore case <see cref="StringComparer"/>.
	/// </summary>
	internal class HttpNameValueCollection : System.Collections.Specialized.NameValueCollection
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HttpNameValueCollection"/> class.
		/// </summary>
		public HttpNameValueCollection()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HttpNameValueCollection"/> class.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <param name="context">The context.</param>
		protected HttpNameValueCollection(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Fluent version of Add for composing multiple values.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="values">The values.</param>
		/// <returns></returns>
		public virtual HttpNameValueCollection Add(string name, params string[] values)
		{
			// With no values, no entry for the name is added.
			foreach (var value in values)
				base.Add(name, value);

			return this;
		}

		public override string ToString()
		{
			// ParseQueryString(string.Empty) gives an empty collection whose ToString URL-encodes
			// pairs into a query string, e.g. a: 1, 2 and b: "x y" become a=1&a=2&b=x+y.
			var collection = System.Web.HttpUtility.ParseQueryString(string.Empty);
			collection.Add(this);
			return collection.ToString();
		}
	}
}
