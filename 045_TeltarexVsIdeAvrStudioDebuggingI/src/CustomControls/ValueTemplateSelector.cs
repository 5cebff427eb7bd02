/*
 * Chooses the cell template for register values. RegisterBitfieldViewModel items get the bitfield
 * template and other items the plain value template, both looked up by resource key from the
 * container; null without a container element or an item.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView.CustomControls
{
    class ValueTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            if (element != null && item != null   )
            {
                if (item is RegisterBitfieldViewModel)
                {
                    return element.FindResource("CellTemplate_BitfieldValue") as DataTemplate;
                }
                
                return element.FindResource("CellTemplate_Value") as DataTemplate;
            }
            return null;
        }
    }
}
