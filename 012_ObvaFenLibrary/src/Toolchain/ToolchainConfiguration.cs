namespace ObvaFen.Library.Toolchain
{
	using System.Collections.Generic;

	using ObvaFen.Extensibility.Toolchain;
	using ObvaFen.Framework;

	/// <summary>
	/// This class represents the toochain configuration class.
	/// </summary>
	public class ToolchainConfiguration
	{
		/// <summary>
		/// Both tables are keyed by Id across the whole tree. A later Id overwrites an earlier one,
		/// and nested nodes are reachable here without walking the tree.
		/// </summary>
		private readonly IDictionary<string, ToolchainConfigurationPropertyGroup> _propertyGroupTable = new Dictionary<string, ToolchainConfigurationPropertyGroup>();
		private readonly IDictionary<string, ToolchainConfigurationProperty> _propertyTable = new Dictionary<string, ToolchainConfigurationProperty>();

		/// <summary>
		/// Returns the properties in the configuration.
		/// </summary>
		public IDictionary<string, ToolchainConfigurationProperty> Properties
		{
			get { return _propertyTable; }
		}

		/// <summary>
		/// Returns the property groups in the configuration.
		/// </summary>
		public IDictionary<string, ToolchainConfigurationPropertyGroup> PropertyGroups
		{
			get { return _propertyGroupTable; }
		}

		/// <summary>
		/// Tries to get the property stored in the configuration instance
		/// </summary>
		/// <param name="propertyId">The property Id </param>
		/// <param name="property">The property object will be returned if it exists.</param>
		/// <returns>True if the specified property Id exists, false otherwise</returns>
		public bool TryGetProperty(string propertyId, out ToolchainConfigurationProperty property)
		{
			// Returns false when the Id is absent. A null Id makes the dictionary throw.
			return Properties.TryGetValue(propertyId, out property);
		}
	}
}
