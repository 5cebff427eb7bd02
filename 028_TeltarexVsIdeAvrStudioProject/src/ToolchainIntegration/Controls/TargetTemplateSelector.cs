namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Controls current appearance of target selection ComboBox
    /// </summary>
    public class TargetTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Display appropriate template according to combo state
        /// </summary>
        /// <param name="item">object being templated</param>
        /// <param name="container">objects container</param>
        /// <returns>indicates proper template</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Any container other than a ContentPresenter throws InvalidCastException here.
            ContentPresenter presenter = (ContentPresenter)container;

            // The templated parent will be a combobox if the combo is "closed"
            if (presenter.TemplatedParent is ComboBox)
            {
                // FindResource searches upward from the presenter and throws if neither key is
                // found in scope.
                return (DataTemplate)presenter.FindResource("TargetComboCollapsed");
            }
            else
            {
                return (DataTemplate)presenter.FindResource("TargetComboExpanded");
            }
        }//SelectTemplate
    }//TargetTemplateSelector
}
