using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Eldalor.DevStore.Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
	/// Query over a resource: ordering, then Skip and Take become $orderby, $skip and $top; the
	/// operators after those run over the reply.
	/// </summary>
	internal class HttpEntityQuery<T> : IHttpEntityQuery<T>, IOrderedQueryable<T>, IQueryProvider
	{
		HttpClient http;
		string resourceName;
		HttpNameValueCollection options;
		Type rootType;

		public HttpEntityQuery(HttpClient http, string resourceName, HttpNameValueCollection options, Expression expression)
			: this(http, resourceName, options, expression, typeof(T))
		{
		}

		HttpEntityQuery(HttpClient http, string resourceName, HttpNameValueCollection options, Expression expression, Type rootType)
		{
			this.http = http;
			this.resourceName = resourceName;
			this.options = options;
			this.rootType = rootType;
			this.Expression = expression ?? Expression.Constant(this, typeof(IQueryable<T>));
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
			return new HttpEntityQuery<TElement>(this.http, this.resourceName, this.options, expression, this.rootType);
		}

		public object Execute(Expression expression)
		{
			return this.Execute<object>(expression);
		}

		public TResult Execute<TResult>(Expression expression)
		{
			HttpResponseMessage response;
			long? totalCount;
			IQueryable reply;
			var rest = this.Local(expression, out reply, out response, out totalCount);
			return reply.Provider.Execute<TResult>(rest);
		}

		public IHttpEntityQueryResponse<T> Execute()
		{
			HttpResponseMessage response;
			long? totalCount;
			IQueryable reply;
			var rest = this.Local(this.Expression, out reply, out response, out totalCount);
			return new QueryResponse(reply.Provider.CreateQuery<T>(rest).ToList(), response, totalCount);
		}

		/// <summary>
		/// Sends the leading ordering and paging to the service and gives the rest of the query, over its reply.
		/// </summary>
		Expression Local(Expression expression, out IQueryable reply, out HttpResponseMessage response, out long? totalCount)
		{
			var calls = new List<MethodCallExpression>();
			for (var call = expression as MethodCallExpression; call != null; call = call.Arguments[0] as MethodCallExpression)
				calls.Insert(0, call);

			var query = new HttpNameValueCollection();
			query.Add(this.options);
			var orderBy = new List<string>();
			Expression server = calls.Count == 0 ? expression : calls[0].Arguments[0];
			var stage = 0;
			foreach (var call in calls)
			{
				var name = call.Method.Name;
				var next = name == "Skip" ? 1 : name == "Take" ? 2 : name.StartsWith("OrderBy") || name.StartsWith("ThenBy") ? 0 : -1;
				if (call.Method.DeclaringType != typeof(Queryable) || next < stage || (next > 0 && next == stage && query[name == "Skip" ? "$skip" : "$top"] != null))
					break;

				stage = next;
				var argument = call.Arguments[1] is UnaryExpression ? ((UnaryExpression)call.Arguments[1]).Operand : ((ConstantExpression)call.Arguments[1]).Value;
				if (next == 0)
					orderBy.Add(Reflect(argument) + (name.EndsWith("Descending") ? " desc" : ""));
				else
					query.Add(next == 1 ? "$skip" : "$top", argument.ToString());
				server = call;
			}

			if (orderBy.Count != 0)
				query.Add("$orderby", string.Join(",", orderBy));

			response = this.http.Get(this.resourceName + "?" + query);
			if (!response.IsSuccessStatusCode)
				throw new HttpEntityException(response);

			IEnumerable<string> total;
			long count;
			totalCount = response.Headers.TryGetValues("X-Total-Count", out total) && long.TryParse(total.First(), out count) ? count : (long?)null;
			var items = (Collections.IEnumerable)typeof(IEntityFormatter).GetMethod("FromContent").MakeGenericMethod(typeof(List<>).MakeGenericType(this.rootType))
				.Invoke(HttpEntityClient.Formatter, new object[] { response.Content });
			reply = items.AsQueryable();
			return new Replace(server, Expression.Constant(reply, server.Type)).Visit(expression);
		}

		static string Reflect(object keySelector)
		{
			return ((MemberExpression)((LambdaExpression)keySelector).Body).Member.Name;
		}

		public IEnumerator<T> GetEnumerator()
		{
			return this.Execute().GetEnumerator();
		}

		Collections.IEnumerator Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		class Replace : ExpressionVisitor
		{
			Expression node;
			Expression with;

			public Replace(Expression node, Expression with)
			{
				this.node = node;
				this.with = with;
			}

			public override Expression Visit(Expression node)
			{
				return node == this.node ? this.with : base.Visit(node);
			}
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
			{
				var serializer = JsonSerializer.CreateDefault();
				serializer.Converters.Add(new ProductKindConverter());
				return serializer.Deserialize<T>(reader);
			}
		}

		public HttpContent ToContent<T>(T entity)
		{
			return new JsonContent(entity);
		}
	}

	/// <summary>
	/// Reads a product as the kind its Kind names: a VSIX or MSI product, else a plain product.
	/// </summary>
	internal class ProductKindConverter : JsonConverter
	{
		public override bool CanWrite { get { return false; } }

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(Product);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
				return null;

			var json = JObject.Load(reader);
			var kind = json["Kind"] == null ? ProductKind.Other : json["Kind"].ToObject<ProductKind>();
			var product = kind == ProductKind.Vsix ? new VsixProduct() : kind == ProductKind.Msi ? new MsiProduct() : new Product();
			serializer.Populate(json.CreateReader(), product);
			return product;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}
}
