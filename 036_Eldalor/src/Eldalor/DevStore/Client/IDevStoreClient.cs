using Eldalor.DevStore.Domain;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace Eldalor.DevStore.Client
{
	/// <summary>
	/// Base class for DevStoreClient implementations.
	/// </summary>
	public interface IDevStoreClient : IDisposable
	{
		/// <summary>
		/// Performs a query to list the products matching the search criteria specified.
		/// </summary>
		/// <param name="searchString">The search string to filter the query results by.</param>
		/// <returns>
		/// An enumerable that can be list-bound to display the results.
		/// The query won't be actually performed until enumerating the result.
		/// </returns>
		IQueryable<Product> QueryProducts(string searchString);

		/// <summary>
		/// Performs a query to retrieve the count of the products matching the search criteria specified.
		/// </summary>
		/// <param name="searchString">The search string to filter the query results by.</param>
		/// <returns>
		/// The number of matching products.
		/// </returns>
		int QueryProductsCount(string searchString);

		/// <summary>
		/// Performs a query to list the newest releases available, matching the search criteria specified.
		/// </summary>
		/// <param name="searchString">The search string to filter the query results by.</param>
		/// <returns>
		/// An enumerable that can be list-bound to display the results.
		/// The query won't be actually performed until enumerating the result.
		/// </returns>
		IQueryable<Product> QueryProductUpdates(string searchString);

		/// <summary>
		/// Performs a query to count the newest releases available, matching the search criteria specified.
		/// </summary>
		/// <param name="searchString">The search string to filter the query results by.</param>
		/// <returns>
		/// The number of matching releases.
		/// </returns>
		int QueryProductUpdatesCount(string searchString);

		/// <summary>
		/// Performs a query to list the product reviews matching the search criteria specified.
		/// </summary>
		/// <param name="productId">The product id for which to list the reviews.</param>
		/// <returns>
		/// An enumerable that can be list-bound to display the results.
		/// The query won't be actually performed until enumerating the result.
		/// </returns>
		IQueryable<ProductReview> QueryReviews(string productId);

		/// <summary>
		/// Performs a query to count the product reviews matching the search criteria specified.
		/// </summary>
		/// <param name="productId">The product id for which to list the reviews.</param>
		/// <returns>
		/// The number of reviews for the product.
		/// </returns>
		int QueryReviewsCount(string productId);

		/// <summary>
		/// Gets the profile for the <see cref="DevStoreClient"/>.
		/// </summary>
		/// <value>The profile for the client.</value>
		IUserClient Me { get; }

		/// <summary>
		/// Gets the client object to access eulas.
		/// </summary>
		/// <value>The client to access eulas.</value>
		IEulasClient Eulas { get; }

		/// <summary>
		/// Gets or sets whether the extension manager dialog that hosts the client UI is open.
		/// </summary>
		/// <value><c>true</c> if the extension manager dialog that hosts the client UI is open.</value>
		bool EMIsOpen { get; set; }

		/// <summary>
		/// Attempts to gain access to the functionality of the service.
		/// </summary>
		/// <returns>
		/// <c ref="true">true</c> if the authentication succeeded; otherwise <c ref="false">false</c>.
		/// </returns>
		bool SignIn();

		/// <summary>
		/// Relinquish access to the functionality of the site.
		/// </summary>
		void SignOut();

		/// <summary>
		/// Gets value indicating whether the client is authenticated.
		/// </summary>
		/// <returns>
		/// <c ref="true">true</c> if authenticated; otherwise <c ref="false">false</c>.
		/// </returns>
		bool IsAuthenticated { get; }

		/// <summary>
		/// Called by web requests need to be authenticated to set the authentication headers and the session token cookie.
		/// </summary>
		/// <param name="client">The client.</param>
		void SetAuthenticationHeaders(WebClient client);

		/// <summary>
		/// Determines whether current user can purchase the release based on his current SKU entitlement and current EULA acceptance.
		/// </summary>
		/// <param name="product">The release.</param>
		/// <param name="errorMesssage">The error messsage.</param>
		/// <returns></returns>
		bool CanPurchase(Release product, out string errorMesssage);

		/// <summary>
		/// Purchases the specified release.
		/// </summary>
		/// <param name="product">The release.</param>
		void Purchase(Release product);

		/// <summary>
		/// Queries for the product for the specified id.
		/// </summary>
		/// <param name="productId">The product id.</param>
		Product GetProduct(string productId);

		/// <summary>
		/// Gets a stream for the <see cref="Release"/> .vsix package.
		/// </summary>
		Stream GetProductStream(Release product, CancellationToken token);

		/// <summary>
		/// Gets the downloadable URL to the release package.
		/// </summary>
		/// <param name="releaseId">The release id to obtain the URL for.</param>
		/// <returns>
		/// The URL pointing to the blobstore location of the release package.
		/// </returns>
		string GetDownloadUrl(string releaseId);

		/// <summary>
		/// Gets all the product categories.
		/// </summary>
		/// <returns></returns>
		IEnumerable<Category> GetCategories();

		/// <summary>
		/// Checks if the current user has accepted the latest version of the given eula. If not, shows the eula dialog to
		/// ask the user to read and accept it first before returning from this method.
		/// </summary>
		bool EnsureEula(EulaKind kind);

		/// <summary>
		/// Checks for updates to the WovIt extension.
		/// </summary>
		/// <returns>Update information.</returns>
		CoreUpdate CheckForUpdate();
	}
}
