/*
 * A user entity based on AggregateRoot whose required display name must be 3 to 150 characters
 * long.
 */
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Domain
{
    public class User : AggregateRoot
    {
		[StringLength(150, MinimumLength = 3), Required]
        public virtual string DisplayName { get; set; }
		
		public virtual Blob Image { get; set; }

		public virtual string Gravatar { get; set; }
    }
}
