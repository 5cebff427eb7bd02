/*
 * Stores a four-part version as integer columns of whatever entity owns it, since ComplexType
 * makes it part of that row rather than its own table. It converts implicitly to and from
 * System.Version, and equality, ordering and string output all go through those four fields or
 * that conversion.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Eldalor.DevStore.Domain
{
	[ComplexType]
	public class EntityVersion : IComparable
	{
		public EntityVersion()
		{
		}

		/// <summary>
		/// System.Version marks omitted parts as -1, so "1.2" yields Major 1, Minor 2, Build -1,
		/// Revision -1; an unparseable string throws from the Version constructor.
		/// </summary>
		public EntityVersion(string version)
		{
			var asVersion = new System.Version(version);

			this.Major = asVersion.Major;
			this.Minor = asVersion.Minor;
			this.Build = asVersion.Build;
			this.Revision = asVersion.Revision;
		}

		public virtual int Major { get; set; }
		public virtual int Minor { get; set; }
		public virtual int Build { get; set; }
		public virtual int Revision { get; set; }

		public static implicit operator Version(EntityVersion version)
		{
			// Version rejects negative parts, so -1 values pick a shorter constructor; Build -1
			// gives Version(1, 2), which prints "1.2".
			if (version.Build < 0)
				return new Version(version.Major, version.Minor);
			else if (version.Revision < 0)
				return new Version(version.Major, version.Minor, version.Build);
			else
				return new Version(version.Major, version.Minor, version.Build, version.Revision);
		}

		public static implicit operator EntityVersion(Version version)
		{
			// Copies all four parts as they are, including any -1, so a round trip keeps the same
			// number of parts.
			return new EntityVersion
				       {
					       Major = version.Major,
					       Minor = version.Minor,
					       Build = version.Build,
					       Revision = version.Revision
				       };
		}

		public static bool operator ==(EntityVersion evA, EntityVersion evB)
		{
			// If both are null, or both are same instance, return true.
			if (ReferenceEquals(evA, evB))
			{
				return true;
			}

			// If one is null, but not both, return false.
			if ((object)evA == null || (object)evB == null)
			{
				return false;
			}

			return evA.Major == evB.Major && evA.Minor == evB.Minor && evA.Build == evB.Build && evA.Revision == evB.Revision;
		}

		public static bool operator !=(EntityVersion evA, EntityVersion evB)
		{
			return !(evA == evB);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			EntityVersion objAsVersion = obj as EntityVersion;

			if (objAsVersion != null)
				if ((objAsVersion.Major == this.Major)
					&& (objAsVersion.Minor == this.Minor)
					&& (objAsVersion.Build == this.Build)
					&& (objAsVersion.Revision == this.Revision))
					return true;
			return false;
		}

		public override int GetHashCode()
		{
			// Equal versions have equal fields, so they hash alike, as Equals requires.
			return this.Major ^ this.Minor ^ this.Build ^ this.Revision;
		}

		public override string ToString()
		{
			return ((Version)this).ToString();
		}

		Version AsVersion()
		{
			return this;
		}

		public virtual int CompareTo(Version version)
		{
			return this.AsVersion().CompareTo(version);
		}

		public int CompareTo(object obj)
		{
			var isEv = obj as EntityVersion;

			if (isEv != null)
			{
				return this.AsVersion().CompareTo(isEv.AsVersion());
			}

			return 0;
		}
	}
}
