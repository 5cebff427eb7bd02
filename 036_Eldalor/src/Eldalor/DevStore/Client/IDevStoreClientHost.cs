using System.Collections.Generic;

namespace Eldalor.DevStore.Client
{
	/// <summary>
	/// Basic services provided by the DevStoreClient host.
	/// </summary>
	/// <remarks>
	/// The implementation requires the <see cref="System.ComponentModel.Composition.ExportAttribute"/>
	/// to have a contract type (e.g. IDevStoreClientHost) specified or it fails to find a catalog.
	/// </remarks>
	public interface IDevStoreClientHost
	{
		/// <summary>
		/// Gets the application id.
		/// </summary>
		string AppId { get; }

		/// <summary>
		/// Gets the skus.
		/// </summary>
		/// <value>
		/// The skus.
		/// </value>
		List<KeyValuePair<string, string>> SKUs { get; }

		/// <summary>
		/// Gets the version of the VS host product running as client (e.g. VS 2010 v 10.0.40219.1 SP)
		/// </summary>
		string ProductVersion { get; }

		/// <summary>
		/// Gets the version of the client shell (e.g. MEF shell 1.0.1 or EM version 11.2.30503.0)
		/// </summary>
		string ClientVersion { get; }
	}
}
