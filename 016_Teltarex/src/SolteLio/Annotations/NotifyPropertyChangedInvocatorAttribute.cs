using System;

namespace Teltarex.SolteLio.Annotations
{
	/// <summary>
	/// Flags enum where each kind is its own bit. Default is Access | Assign |
	/// InstantiatedWithFixedConstructorSignature = 1 | 2 | 4 = 7.
	/// </summary>
	[Flags]
	public enum ImplicitUseKindFlags
	{
      // ReSharper disable InconsistentNaming
		Default           = Access | Assign | InstantiatedWithFixedConstructorSignature,
      // ReSharper restore InconsistentNaming
		/// <summary>Only entity marked with attribute considered used.</summary>
		Access            = 1,
		/// <summary>Indicates implicit assignment to a member.</summary>
		Assign            = 1 << 1,
		/// <summary>
		/// Indicates implicit instantiation of a type with fixed constructor signature.
		/// That means any unused constructor parameters won't be reported as such.
		/// </summary>
		InstantiatedWithFixedConstructorSignature = 1 << 2,
		/// <summary>Indicates implicit instantiation of a type.</summary>
		InstantiatedNoFixedConstructorSignature = 1 << 3
	}

	/// <summary>
	/// Flags enum. Default equals Itself (1), and WithMembers is 1 | 2 = 3. Enum members may refer
	/// to ones declared later.
	/// </summary>
	[Flags]
	public enum ImplicitUseTargetFlags
	{
      // ReSharper disable InconsistentNaming
		Default = Itself,
      // ReSharper restore InconsistentNaming
		Itself       = 1,
		/// <summary>Members of entity marked with attribute are considered used.</summary>
		Members      = 1 << 1,
		/// <summary> Entity marked with attribute and all its members considered used.</summary>
		WithMembers = Itself | Members
	}
}
