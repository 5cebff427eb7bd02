/*
 * A plain profile record keyed by a Guid, holding identity, balance, seller flag and address
 * fields, with no validation attributes or base entity type.
 */
namespace Eldalor.DevStore.Domain
{
	using System;

	public class Profile
	{
		public virtual Guid Id { get; set; }

		public virtual string DisplayName { get; set; }

		public virtual Blob Image { get; set; }

		public virtual string Gravatar { get; set; }

		public virtual DateTime MemberSince { get; set; }

		public virtual decimal Balance { get; set; }

		public virtual string Email { get; set; }

		/// <summary>
		/// Held apart from Email; nothing in this class moves a value from one to the other.
		/// </summary>
		public virtual string UnverifiedEmail { get; set; }

		public virtual bool IsSeller { get; set; }

		public virtual Country Country { get; set; }

		public virtual string State { get; set; }

		public virtual string City { get; set; }

		public virtual string ZipCode { get; set; }

		public virtual string Firstname { get; set; }

		public virtual string Lastname { get; set; }
	}
}
