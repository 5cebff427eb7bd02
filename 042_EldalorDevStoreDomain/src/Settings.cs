/*
 * Holds one site-wide flag that turns paid products on or off.
 */
namespace Eldalor.DevStore.Domain
{
	using System.ComponentModel.DataAnnotations;

	public class Settings
	{
		public virtual bool PaidProductsEnabled { get; set; }
	}
}
