namespace Eldalor.DevStore.Domain
{
	/// <summary>
	/// Indicates whether a Eula is for user profile or catalog items.
	/// </summary>
	public enum EulaKind
	{
		/// <summary>
		/// Values start at 1, so 0 is not a defined kind.
		/// </summary>
		User = 1,
		Seller = 2,
	}
}
