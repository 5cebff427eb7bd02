/*
 * Turns an enum value into display text taken from its DescriptionAttribute, falling back to the
 * member name; ConvertBack returns an empty string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace Teltarex.VsIde.AvrStudio.Debugging.TargetView
{
    public class EnumDescriptionConverter : IValueConverter
    {
        private String GetEnumDescription(Enum enumObj)
        {
            object[] attrib = enumObj.GetType().GetField(enumObj.ToString()).GetCustomAttributes(false);

            if (attrib.Length == 0)
            {
                return enumObj.ToString();
            }
            // The first custom attribute on the member is read as its DescriptionAttribute; a
            // member with no attributes shows its own name, so a value Fast shows "Fast".
            return (attrib[0] as DescriptionAttribute).Description;
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Enum myEnum = (Enum)value;
            string description = GetEnumDescription(myEnum);
            return description;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
