/*
 * Carries a name, an amount kept as text, and a URL, with no validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Domain
{
	public class CheckoutUrl
	{
		public virtual string Name { get; set; }
		public virtual string Amount { get; set; }
		public virtual string Url { get; set; }
	}
}
