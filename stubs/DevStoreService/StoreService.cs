// Stand-in for the store's web service (outside code, not rebuilt here): it serves the routes the
// store client calls from the catalogue it is given, on 127.0.0.1 and a free port. Nobody is signed
// in and nothing is paid for unless the test's own call says otherwise (a sign-in code it accepts).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Eldalor.DevStore.Authentication;
using Eldalor.DevStore.Domain;
using Newtonsoft.Json;

namespace DevStoreService
{
    public class Catalogue
    {
        public List<Product> Products { get; } = new List<Product>();

        public List<Category> Categories { get; } = new List<Category>();

        public List<ProductReview> Reviews { get; } = new List<ProductReview>();

        /// <summary>The package of each release, by release id.</summary>
        public Dictionary<Guid, byte[]> Packages { get; } = new Dictionary<Guid, byte[]>();

        public Eula Eula { get; set; }
    }

    public class StoreService : IDisposable
    {
        static readonly byte[] signingKey = Encoding.UTF8.GetBytes("store-signing-key");

        readonly Catalogue catalogue;
        readonly HttpListener listener = new HttpListener();
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly HashSet<string> accepted = new HashSet<string>();

        public StoreService(Catalogue catalogue)
        {
            this.catalogue = catalogue;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = new Uri("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add(Address.ToString());
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public Uri Address { get; private set; }

        /// <summary>The one sign-in verification code the service accepts; none unless set.</summary>
        public string SignInCode { get; set; }

        /// <summary>A route (path and query start) whose reply is cut short, not valid JSON.</summary>
        public string Malformed { get; set; }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }

                int status;
                string body;
                byte[] data = null;
                var response = context.Response;
                try
                {
                    status = Answer(context.Request, response, out body, out data);
                }
                catch (Exception e)
                {
                    status = 500;
                    body = e.Message;
                }

                response.StatusCode = status;
                data = data ?? Encoding.UTF8.GetBytes(body ?? string.Empty);
                if (Malformed != null && context.Request.Url.PathAndQuery.StartsWith(Malformed, StringComparison.OrdinalIgnoreCase))
                    data = data.Take(data.Length / 2).ToArray();
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
                response.Close();
            }
        }

        int Answer(HttpListenerRequest request, HttpListenerResponse response, out string body, out byte[] data)
        {
            var path = request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
            var query = request.QueryString;
            var user = User(request);
            data = null;
            body = null;

            if (request.HttpMethod == "POST")
            {
                var content = new StreamReader(request.InputStream).ReadToEnd();
                switch (path)
                {
                    case "auth/signin":
                        var code = JsonConvert.DeserializeObject<Token>(content);
                        if (SignInCode == null || code.Data != SignInCode)
                            return Text(out body, 401, "Unknown verification code.");
                        var token = new SimpleWebToken(signingKey, new Dictionary<string, string> { { "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", "user" } });
                        token.ExpiresOn = DateTime.UtcNow.AddDays(7);
                        body = token.ToString();
                        lock (tokens)
                            tokens.Add(body);
                        return 200;
                    case "auth/ping":
                        return user == null ? Text(out body, 401, "Not signed in.") : 200;
                    case "eula/me":
                        if (user == null)
                            return Text(out body, 401, "Not signed in.");
                        accepted.Add(user);
                        return 200;
                    case "products/purchase":
                        return user == null ? Text(out body, 401, "Not signed in.") : Text(out body, 402, "Payment required.");
                }

                return Text(out body, 404, "No such resource.");
            }

            switch (path)
            {
                case "products":
                    var products = Products(query);
                    response.AddHeader("X-Total-Count", products.Count().ToString());
                    return Json(out body, Page(products, query));
                case "products/count":
                    return Json(out body, Products(query).Count());
                case "products/categories":
                    return Json(out body, catalogue.Categories);
                case "productreviews":
                    var reviews = catalogue.Reviews.Where(r => r.ProductId == query["id"]).ToList();
                    response.AddHeader("X-Total-Count", reviews.Count.ToString());
                    return Json(out body, Page(reviews, query));
                case "reviews/count":
                    return Json(out body, catalogue.Reviews.Count(r => r.ProductId == query["id"]));
                case "products/canpurchase":
                    return user == null ? Text(out body, 401, "Not signed in.") : Text(out body, 402, "Payment required.");
                case "eula/current":
                    return Json(out body, catalogue.Eula);
                case "eula/has":
                    return user == null ? Text(out body, 401, "Not signed in.") : Json(out body, accepted.Contains(user));
            }

            var id = path.Substring(path.LastIndexOf('/') + 1);
            if (path.StartsWith("products/get/") && catalogue.Packages.TryGetValue(Guid.Parse(id), out data))
            {
                response.ContentType = "application/octet-stream";
                return 200;
            }

            if (path.StartsWith("products/info/"))
            {
                var product = catalogue.Products.FirstOrDefault(p => p.Id.ToString() == id);
                return product == null ? Text(out body, 404, "No such product.") : Json(out body, product);
            }

            return Text(out body, 404, "No such resource.");
        }

        /// <summary>Products whose name holds the search text; with installed products, only newer versions of those.</summary>
        IEnumerable<Product> Products(NameValueCollection query)
        {
            var search = query["search"] ?? string.Empty;
            var products = catalogue.Products.Where(p => p.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
            if (query["installedProducts"] != null)
            {
                var installed = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(query["installedProducts"]);
                products = products.Where(p => installed.Any(i => i.Key == p.ExtensionId && (Version)p.Version > Version.Parse(i.Value)));
            }

            return products.ToList();
        }

        static IEnumerable<T> Page<T>(IEnumerable<T> items, NameValueCollection query)
        {
            foreach (var order in (query["$orderby"] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Reverse())
            {
                var parts = order.Split(' ');
                var property = typeof(T).GetProperty(parts[0]);
                items = parts.Length > 1 ? items.OrderByDescending(x => property.GetValue(x)) : items.OrderBy(x => property.GetValue(x));
            }

            items = items.Skip(int.Parse(query["$skip"] ?? "0"));
            return query["$top"] != null ? items.Take(int.Parse(query["$top"])) : items;
        }

        /// <summary>The signed-in user of a request: a token this service issued, else null.</summary>
        string User(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (header == null)
                return null;

            var token = SimpleWebToken.GetTokenStringFromHeader(AuthenticationHeaderValue.Parse(header));
            lock (tokens)
                return token != null && tokens.Contains(token) ? token : null;
        }

        static int Json(out string body, object value)
        {
            body = JsonConvert.SerializeObject(value);
            return 200;
        }

        static int Text(out string body, int status, string text)
        {
            body = text;
            return status;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
