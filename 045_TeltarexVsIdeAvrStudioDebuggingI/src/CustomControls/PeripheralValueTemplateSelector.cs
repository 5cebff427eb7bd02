/*
 * Picks the cell template for a peripheral value. A bitfield view model with at least one value
 * enumeration gets the combo template, and any other item gets the plain value template. Both are
 * looked up by key from the container's resources, and without a container element or an item the
 * result is null.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView.CustomControls
{
    class PeripheralValueTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            if (element != null && item != null )
            {
                if (item is PeripheralBitfieldViewModel)
                {
                    PeripheralBitfieldViewModel bitfield = item as PeripheralBitfieldViewModel;
                    if (bitfield.ValueEnums != null && bitfield.ValueEnums.Count() > 0)
                        return element.FindResource("CellTemplate_BitfieldComboValue") as DataTemplate;
                }

                return element.FindResource("CellTemplate_Value") as DataTemplate;
            }
            return null;
        }
    }
}
