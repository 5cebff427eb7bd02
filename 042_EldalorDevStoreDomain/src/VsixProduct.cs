/*
 * Product and release subtypes for VSIX extensions, with Kind fixed to ProductKind.Vsix.
 */
namespace Eldalor.DevStore.Domain
{
	public class VsixProduct : Product
	{
		public override ProductKind Kind
		{
			get { return ProductKind.Vsix; }
		}
	}

	public class VsixRelease : Release
	{

	}
}
