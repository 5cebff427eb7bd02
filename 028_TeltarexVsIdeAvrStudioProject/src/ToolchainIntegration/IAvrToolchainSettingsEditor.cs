/*
 * Maps toolchain property ids to WPF controls and back, and sets or reads property values. The Try
 * methods return success as a bool and give the result through an out parameter.
 */
namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration
{
    using System.Collections.Generic;
    using System.Windows;

    public interface IAvrToolchainSettingsEditor
    {
        void AddPropertyIdControlMapping(string propertyId, UIElement propertyControl);

        UIElement GetControlForPropertyId(string propertyId);

        bool TryGetControlForPropertyId(string propertyId, out UIElement propertyControl);

        string GetPropertyIdForControl(UIElement propertyControl);

        bool TryGetPropertyIdForControl(UIElement propertyControl, out string propertyId);

        /// <summary>
        /// Values can be set either as a list or as a single string.
        /// </summary>
        void SetPropertyValue(UIElement propertyControl, IList<string> propertyValues);

        void SetPropertyValue(UIElement propertyControl, string propertyValue);

        bool TryGetPropertyValue(string propertyId, out IList<string> propertyValues);
    }
}
