using System;

namespace Eldalor.DevStore.Client
{
	/// <summary>
	/// Encapsulates information about availability of a resource.
	/// </summary>
	public interface IResourceStatus
	{
		/// <summary>
		/// Gets whether the resource is currently available.
		/// </summary>
		bool IsOnline { get; }

		/// <summary>
		/// Occurs when <see cref="IsOnline"/>change is detected.
		/// </summary>
		IObservable<bool> OnlineChanged { get; }

		/// <summary>
		/// Forces a refresh of the value of <see cref="IsOnline"/> property.
		/// </summary>
		void Refresh();
	}

	/// <summary>
	/// Well-known status keys for some known services.
	/// </summary>
	public static class ResourceStatus
	{
		/// <summary>
		/// Authentication service.
		/// </summary>
		public const string Authentication = "Authentication";

		/// <summary>
		/// Network service.
		/// </summary>
		public const string Network = "Network";
	}
}
