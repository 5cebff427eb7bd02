using Eldalor.DevStore.Domain;
using System;
using System.IO;

namespace Eldalor.DevStore.Client
{
	/// <summary>
	/// Client-side <see cref="Profile"/>" implementation
	/// </summary>
	public interface IUserClient
	{
		/// <summary>
		/// Gets the User's profile.
		/// </summary>
		/// <value>The profile of the user.</value>
		Profile Profile { get; }

		/// <summary>
		/// Invalidates the package.
		/// </summary>
		void Invalidate();

		/// <summary>
		/// Uploads the new VSIX version package to the site to be included in the VS control panel to be installed.
		/// </summary>
		/// <param name="filename">The filename.</param>
		/// <param name="progressAction">The progress action.</param>
		void UploadVsix(string filename, Action<double> progressAction);

		/// <summary>
		/// Changes the image.
		/// </summary>
		/// <param name="filename">The filename.</param>
		/// <param name="contentType">Type of the content.</param>
		/// <param name="imageStream">The image stream.</param>
		/// <param name="progressAction">The progress action.</param>
		void ChangeImage(string filename, string contentType, Stream imageStream, Action<double> progressAction);

		/// <summary>
		/// Changes the gravatar image.
		/// </summary>
		/// <param name="gravatarHash">The gravatar hash.</param>
		void ChangeGravatar(string gravatarHash);

		/// <summary>
		/// Refreshes the profile from the OData service.
		/// </summary>
		void Refresh();

		/// <summary>
		/// Posts the review for the specified product.
		/// </summary>
		/// <param name="productId">The product id.</param>
		/// <param name="rating">The rating.</param>
		/// <param name="comment">The comment.</param>
		void PostReview(string productId, byte rating, string comment = null);

		/// <summary>
		/// Gets the current user's review for the given product.
		/// </summary>
		/// <param name="releaseId">The release id.</param>
		/// <returns>The review.</returns>
		ProductReview GetReview(string releaseId);

		/// <summary>
		/// Determines whether the specified type has current eula.
		/// </summary>
		/// <param name="kind">The kind.</param>
		/// <returns>
		///   <c>true</c> if the specified type has current eula; otherwise, <c>false</c>.
		/// </returns>
		bool HasCurrentEula(EulaKind kind);

		/// <summary>
		/// Gets the global application settings.
		/// </summary>
		/// <value>The settings.</value>
		Settings Settings { get; }
	}
}
