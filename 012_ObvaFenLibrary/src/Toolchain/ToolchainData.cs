/*
 * Wraps a ToolchainProperties instance together with the template provider it came from,
 * forwarding value-list reads and writes and re-raising change notifications. Modified properties
 * are found by rebuilding defaults from the provider and comparing each value list position by
 * position.
 */
namespace ObvaFen.Library.Toolchain
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using ObvaFen.Extensibility.Toolchain;
	using ObvaFen.Framework;

	public class ToolchainData
	{
		internal readonly ToolchainProperties _toolchainProperties;
		public ToolchainData(ToolchainProperties toolchainProperties, IToolchainOptionsXmlTemplateProvider toolchainTemplateProvider)
		{
			this._toolchainProperties = toolchainProperties;
			this.ToolchainTemplateProvider = toolchainTemplateProvider;

			this._toolchainProperties.ToolchainPropertyChanged += this.ToolchainPropertiesToolchainPropertyChanged;
		}

		internal string ToolchainType
		{
			get { return this._toolchainProperties.ToolchainType; }
		}

		internal IToolchainOptionsXmlTemplateProvider ToolchainTemplateProvider { get; private set; }

		public bool TryGetToolchainPropertyValue(string propertyId, out IList<string> propertyValues)
		{
			return this._toolchainProperties.TryGetToolchainPropertyValue(propertyId, out propertyValues);
		}

		public IList<string> GetPropertyValue(string propertyId)
		{
			return this._toolchainProperties.GetToolchainPropertyValue(propertyId);
		}

		public void SetPropertyValue(string propertyId, string value)
		{
			this.SetPropertyValue(propertyId, new string[] { value });
		}

		public void SetPropertyValue(string propertyId, IEnumerable<string> values)
		{
			// ToArray enumerates a lazy sequence once, at the time of the call.
			this._toolchainProperties.SetProperty(propertyId, values.ToArray());
		}

		public string GetXmlForModifiedProperties()
		{
			return ToolchainProjectPropertyManager.GetModifiedPropertyXml(this._toolchainProperties, this.ToolchainTemplateProvider);
		}

		/// <summary>
		/// This is a lazy iterator, so defaults are rebuilt on every enumeration rather than when
		/// the method is called. A property missing from the defaults counts as an empty list. For
		/// example, current ["-O2"] against default ["-O0"] is reported.
		/// </summary>
		internal IEnumerable<string> GetModifiedPropertyNames()
		{
			// Get the default content
			ToolchainProperties defaultToolchainProperties =
				ToolchainProjectPropertyManager.GetProjectProperties(this.ToolchainTemplateProvider);

			foreach (KeyValuePair<string, IList<string>> propertyEntry in this._toolchainProperties.Properties)
			{
				IList<string> defaultProperyValues;
				if (!defaultToolchainProperties.TryGetToolchainPropertyValue(propertyEntry.Key, out defaultProperyValues))
				{
					defaultProperyValues = new List<string>();
				}

				if (!DoListsMatch(propertyEntry.Value, defaultProperyValues))
				{
					yield return propertyEntry.Key;
				}
			}
		}

		/// <summary>
		/// The comparison is ordinal and order-sensitive, so ["a","b"] and ["b","a"] do not match.
		/// The same reference, or two nulls, matches at once.
		/// </summary>
		private static bool DoListsMatch(IList<string> first, IList<string> second)
		{
			if (first == second)
			{
				return true;
			}

			if (first.Count != second.Count)
			{
				return false;
			}

			return !first.Where((element, index) => element != second[index]).Any();
		}

		internal string GetComputedOutput(string propertyGroupId)
		{
			return this._toolchainProperties.GetComputedOutput(propertyGroupId, this.ToolchainTemplateProvider, true);
		}

		internal event EventHandler<EventArgs> ToolchainPropertyChanged;

		/// <summary>
		/// Re-raises the change with this instance as sender and an empty EventArgs, and only when
		/// a handler is attached.
		/// </summary>
		private void ToolchainPropertiesToolchainPropertyChanged(object sender, ToolchainPropertyChangedEventArgs e)
		{
			if (this.ToolchainPropertyChanged != null)
			{
				this.ToolchainPropertyChanged(this, new EventArgs());
			}
		}
	}

	internal static class ToolchainDataFactory
	{
		/// <summary>
		/// Parses the fragment with the given placeholder replacements and keeps the provider for
		/// later default comparisons.
		/// </summary>
		internal static ToolchainData CreateFromFragment(IToolchainOptionsXmlTemplateProvider provider, string fragment, IDictionary<string, string> replacementDictionary)
		{
			var toollchainProperties = ToolchainProjectPropertyManager.GetProjectProperties(fragment, provider, replacementDictionary);

			return new ToolchainData(toollchainProperties, provider);
		}

		/// <summary>
		/// Parses the template XML without using the cache, applies no replacements and stores a
		/// null ToolchainTemplateProvider.
		/// </summary>
		internal static ToolchainData CreateFromFragment(string templateXml, string fragment)
		{
			var toolchainConfigurationData = ToolchainConfigurationManager.CreateConfiguration(templateXml);
			var toolchainProperties = ToolchainProjectPropertyManager.CreateToolchainProperties(fragment, new Dictionary<string, string>(), toolchainConfigurationData);
			return new ToolchainData(toolchainProperties, null);
		}
	}
}
