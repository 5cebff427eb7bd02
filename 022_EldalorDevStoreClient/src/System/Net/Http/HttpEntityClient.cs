using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Newtonsoft.Json;

namespace System.Net.Http
{
	/// <summary>
	/// Entity client: gets and posts entities as JSON under a base address.
	/// </summary>
	internal class HttpEntityClient : IDisposable
	{
		internal static readonly IEntityFormatter Formatter = new JsonNetEntityFormatter();

		public HttpEntityClient(Uri baseAddress)
		{
			this.Http = new HttpClient { BaseAddress = baseAddress };
		}

		public HttpClient Http { get; private set; }

		public T Get<T>(string resourceName)
		{
			T entity;
			var response = this.TryGet(resourceName, out entity);
			if (!response.IsSuccessStatusCode)
				throw new HttpEntityException(response);

			return entity;
		}

		public T Get<T>(string resourceName, object id)
		{
			return this.Get<T>(resourceName + "/" + id);
		}

		/// <summary>
		/// A failed status leaves the entity at its default; a reply that can't be read throws.
		/// </summary>
		public HttpResponseMessage TryGet<T>(string resourceName, out T entity)
		{
			var response = this.Http.Get(resourceName);
			entity = response.IsSuccessStatusCode ? Formatter.FromContent<T>(response.Content) : default(T);
			return response;
		}

		public HttpResponseMessage TryPost<T>(string resourceName, T entity, out T saved)
		{
			var response = this.Http.Post(resourceName, Formatter.ToContent(entity));
			saved = response.IsSuccessStatusCode ? Formatter.FromContent<T>(response.Content) : default(T);
			return response;
		}

		public void Dispose()
		{
			this.Http.Dispose();
		}
	}

	/// <summary>
	/// Entity client that finds an entity's resource by its pluralized lower-case type name.
	/// </summary>
	internal class HttpEntityConventionClient : HttpEntityClient, IEntityResourceNameConvention
	{
		public HttpEntityConventionClient(Uri baseAddress)
			: base(baseAddress)
		{
		}

		public IQueryable<T> Query<T>()
		{
			return this.Query<T>(new HttpNameValueCollection());
		}

		public IQueryable<T> Query<T>(HttpNameValueCollection options)
		{
			return new HttpEntityQuery<T>(this.Http, this.GetResourceName(typeof(T)), options, null);
		}

		public string GetResourceName(Type entityType)
		{
			var name = entityType.Name.ToLowerInvariant();
			return name.EndsWith("y") ? name.Substring(0, name.Length - 1) + "ies" : name + "s";
		}
	}

	/// <summary>
	/// Query over a resource: ordering, Skip and Take become $orderby, $skip and $top.
	/// </summary>
	internal class HttpEntityQuery<T> : IHttpEntityQuery<T>, IOrderedQueryable<T>, IQueryProvider
	{
		HttpClient http;
		string resourceName;
		HttpNameValueCollection options;

		public HttpEntityQuery(HttpClient http, string resourceName, HttpNameValueCollection options, Expression expression)
		{
			this.http = http;
			this.resourceName = resourceName;
			this.options = options;
			this.Expression = expression ?? Expression.Constant(this);
		}

		public Type ElementType { get { return typeof(T); } }

		public Expression Expression { get; private set; }

		public IQueryProvider Provider { get { return this; } }

		public IQueryable CreateQuery(Expression expression)
		{
			return this.CreateQuery<T>(expression);
		}

		public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
		{
			return new HttpEntityQuery<TElement>(this.http, this.resourceName, this.options, expression);
		}

		public object Execute(Expression expression)
		{
			throw new NotSupportedException();
		}

		public TResult Execute<TResult>(Expression expression)
		{
			throw new NotSupportedException();
		}

		public IHttpEntityQueryResponse<T> Execute()
		{
			var query = new HttpNameValueCollection();
			query.Add(this.options);
			var orderBy = new List<string>();
			for (var call = this.Expression as MethodCallExpression; call != null; call = call.Arguments[0] as MethodCallExpression)
			{
				var argument = call.Arguments[1] is UnaryExpression ? ((UnaryExpression)call.Arguments[1]).Operand : ((ConstantExpression)call.Arguments[1]).Value;
				switch (call.Method.Name)
				{
					case "Skip": query.Add("$skip", argument.ToString()); break;
					case "Take": query.Add("$top", argument.ToString()); break;
					case "OrderBy":
					case "ThenBy":
					case "OrderByDescending":
					case "ThenByDescending":
						var member = ((MemberExpression)((LambdaExpression)argument).Body).Member.Name;
						orderBy.Insert(0, member + (call.Method.Name.EndsWith("Descending") ? " desc" : ""));
						break;
					default: throw new NotSupportedException(call.Method.Name);
				}
			}

			if (orderBy.Count != 0)
				query.Add("$orderby", string.Join(",", orderBy));

			var response = this.http.Get(this.resourceName + "?" + query);
			if (!response.IsSuccessStatusCode)
				throw new HttpEntityException(response);

			IEnumerable<string> total;
			long count;
			var result = HttpEntityClient.Formatter.FromContent<List<T>>(response.Content);
			return new QueryResponse(result, response, response.Headers.TryGetValues("X-Total-Count", out total) && long.TryParse(total.First(), out count) ? count : (long?)null);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return this.Execute().GetEnumerator();
		}

		Collections.IEnumerator Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		class QueryResponse : IHttpEntityQueryResponse<T>
		{
			IList<T> result;

			public QueryResponse(IList<T> result, HttpResponseMessage response, long? totalCount)
			{
				this.result = result;
				this.Response = response;
				this.TotalCount = totalCount;
			}

			public HttpResponseMessage Response { get; private set; }

			public long? TotalCount { get; private set; }

			public IEnumerator<T> GetEnumerator()
			{
				return this.result.GetEnumerator();
			}

			Collections.IEnumerator Collections.IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}
		}
	}

	/// <summary>
	/// A reply with a failed status.
	/// </summary>
	internal class HttpEntityException : HttpRequestException
	{
		public HttpEntityException(HttpResponseMessage response)
			: base(string.Format("{0} {1}: {2}", (int)response.StatusCode, response.ReasonPhrase, response.Content.ReadAsString()))
		{
			this.Response = response;
		}

		public HttpResponseMessage Response { get; private set; }
	}

	/// <summary>
	/// An entity written as JSON.
	/// </summary>
	internal class JsonContent : StringContent
	{
		public JsonContent(object entity)
			: base(JsonConvert.SerializeObject(entity), Encoding.UTF8, "application/json")
		{
		}
	}

	internal class JsonNetEntityFormatter : IEntityFormatter
	{
		public string ContentType { get { return "application/json"; } }

		public T FromContent<T>(HttpContent content)
		{
			using (var reader = new JsonTextReader(new StringReader(content.ReadAsString())))
				return JsonSerializer.CreateDefault().Deserialize<T>(reader);
		}

		public HttpContent ToContent<T>(T entity)
		{
			return new JsonContent(entity);
		}
	}
}
