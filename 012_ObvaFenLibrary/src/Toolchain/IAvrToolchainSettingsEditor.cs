/*
 * Contract for a settings editor that links property ids and WPF controls both ways, and writes or
 * reads property values as a string list or single string.
 */
namespace ObvaFen.Library.Toolchain {
	using System.Windows;
	using System.Collections.Generic;
	public interface IAvrToolchainSettingsEditor
	{
		void AddPropertyIdControlMapping(string propertyId, UIElement propertyControl);
		UIElement GetControlForPropertyId(string propertyId);
		bool TryGetControlForPropertyId(string propertyId, out UIElement propertyControl);
		string	GetPropertyIdForControl(UIElement propertyControl);
		bool TryGetPropertyIdForControl(UIElement propertyControl, out string propertyId) ;
		void SetPropertyValue(UIElement propertyControl, IList<string> propertyValues);
		void SetPropertyValue(UIElement propertyControl, System.String propertyValue);
		/// <summary>
		/// Values are read by property id, while both setters take the control.
		/// </summary>
		bool TryGetPropertyValue(string propertyId, out IList<string> propertyValues);
	}
}
