/*
 * Chooses the template for each target item by where it is shown.
 */
using System.Windows.Controls;
using System.Windows;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public class TargetTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            ContentPresenter presenter = (ContentPresenter)container;

            // The presenter showing the closed ComboBox's selection has the ComboBox as its
            // templated parent and gets the collapsed template. Presenters for the drop-down items
            // get the expanded one.
            if (presenter.TemplatedParent is ComboBox)
            {
                return (DataTemplate)presenter.FindResource("TargetComboCollapsed");
            }
            else
            {
                return (DataTemplate)presenter.FindResource("TargetComboExpanded");
            }
        }
    }
}
