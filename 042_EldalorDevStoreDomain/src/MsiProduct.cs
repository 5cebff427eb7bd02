/*
 * Product and release subtypes for MSI packages, with Kind fixed to ProductKind.Msi.
 */
namespace Eldalor.DevStore.Domain
{
	public class MsiProduct : Product
	{
		public override ProductKind Kind
		{
			get { return ProductKind.Msi; }
		}
	}

	public class MsiRelease : Release
	{

	}
}
