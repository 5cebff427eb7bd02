// Stand-in for the store's web service (outside code, not rebuilt here): it serves the routes the
// store client calls from the catalogue it is given, on 127.0.0.1 and a free port (or the one it is
// given). Nobody is signed in and nothing is paid for unless the test's own call says otherwise (a
// sign-in code it accepts): a release with a price is answered "Payment required.".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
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

        /// <summary>The category of each product, by product id.</summary>
        public Dictionary<Guid, Guid> ProductCategories { get; } = new Dictionary<Guid, Guid>();

        /// <summary>The profile of the signed-in user.</summary>
        public Profile Profile { get; set; } = new Profile { DisplayName = "user" };
    }

    public class StoreService : IDisposable
    {
        static readonly byte[] signingKey = Encoding.UTF8.GetBytes("store-signing-key");

        readonly Catalogue catalogue;
        readonly HttpListener listener = new HttpListener();
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly HashSet<string> accepted = new HashSet<string>();

        /// <summary>Serves on the given port, else on a free one.</summary>
        public StoreService(Catalogue catalogue, int port = 0)
        {
            this.catalogue = catalogue;
            var probe = new TcpListener(IPAddress.Loopback, port);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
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
                        var order = JsonConvert.DeserializeObject<PurchaseOrder>(content);
                        return user == null ? Text(out body, 401, "Not signed in.") : Unpaid(order.ReleaseId.ToString(), out body) ?? Json(out body, order);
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
                    return user == null ? Text(out body, 401, "Not signed in.") : Json(out body, true);
                case "profile/me":
                    return user == null ? Text(out body, 401, "Not signed in.") : Json(out body, catalogue.Profile);
                case "payments/urls":
                    var checkout = Address + "payments/checkout?custom=$custom$&amount=$amount$&item=$itemname$&tax=$tax$";
                    return user == null ? Text(out body, 401, "Not signed in.") : Json(out body, new[] { new CheckoutUrl { Name = "Card", Url = checkout } });
                case "payments/checkout":
                    return Unpaid(query["custom"].Split('|')[1], out body) ?? 200;
                case "eula/current":
                    return Json(out body, catalogue.Eula);
                case "eula/has":
                    return user == null ? Text(out body, 401, "Not signed in.") : Json(out body, accepted.Contains(user));
            }

            var id = path.Substring(path.LastIndexOf('/') + 1);
            if (path.StartsWith("products/get/") && catalogue.Packages.ContainsKey(Guid.Parse(id)))
            {
                var refused = user == null ? Text(out body, 401, "Not signed in.") : Unpaid(id, out body);
                if (refused != null)
                    return refused.Value;
                data = catalogue.Packages[Guid.Parse(id)];
                response.ContentType = "application/octet-stream";
                return 200;
            }

            if (path.StartsWith("products/getdownloadurl/"))
                return user == null ? Text(out body, 401, "Not signed in.") : Unpaid(id, out body) ?? Json(out body, Address + "products/get/" + id + "?token=" + Uri.EscapeDataString(user));

            if (path.StartsWith("products/info/"))
            {
                var product = catalogue.Products.FirstOrDefault(p => p.Id.ToString() == id);
                return product == null ? Text(out body, 404, "No such product.") : Json(out body, product);
            }

            return Text(out body, 404, "No such resource.");
        }

        /// <summary>
        /// Nothing is paid for: 402 for a release with a price, null (no refusal) for a free one.
        /// </summary>
        int? Unpaid(string releaseId, out string body)
        {
            var release = catalogue.Products.Select(p => p.CurrentRelease).First(r => r.Id.ToString() == releaseId);
            body = null;
            return release.FullPrice > 0 ? Text(out body, 402, "Payment required.") : (int?)null;
        }

        /// <summary>
        /// Products of the category (category="id"), all products for kind="updates", else those whose
        /// name holds the search text; with installed products, only newer versions of those.
        /// </summary>
        IEnumerable<Product> Products(NameValueCollection query)
        {
            var search = query["search"] ?? string.Empty;
            var category = Regex.Match(search, "^category=\"(.*)\"$");
            Guid id;
            var products = category.Success ? catalogue.Products.Where(p => catalogue.ProductCategories.TryGetValue(p.Id, out id) && id.ToString() == category.Groups[1].Value)
                : search == "kind=\"updates\"" ? catalogue.Products
                : catalogue.Products.Where(p => p.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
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

        /// <summary>
        /// The signed-in user of a request: a token this service issued (in the header, or in the query of
        /// the download URL given to its user), else null.
        /// </summary>
        string User(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            var token = header == null ? request.QueryString["token"] : SimpleWebToken.GetTokenStringFromHeader(AuthenticationHeaderValue.Parse(header));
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
