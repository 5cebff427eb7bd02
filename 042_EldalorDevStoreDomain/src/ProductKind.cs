namespace Eldalor.DevStore.Domain
{
	/// <summary>
	/// Indicates the kind of product.
	/// </summary>
	public enum ProductKind
	{
		/// <summary>
		/// Indicates the product is anything other than VSIX or vsix-based products such as templates.
		/// </summary>
		Other = 0,

		/// <summary>
		/// Indicates the product is a Visual Studio extension (VSIX).
		/// </summary>
		Vsix = 1,

		/// <summary>
		/// Indicates the product is a regular application (MSI).
		/// </summary>
		Msi = 2,
	}
}
