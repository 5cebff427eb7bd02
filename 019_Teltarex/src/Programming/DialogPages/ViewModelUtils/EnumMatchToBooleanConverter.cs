/*
 * Lets a boolean binding target stand for one member of an enum, named by the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Teltarex.Programming.DialogPages.ViewModelUtils
{
    /// <summary>
    /// Converts between an enum value and whether it matches the converter parameter.
    /// </summary>
    public class EnumMatchToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return false;
            }

            string checkValue = value.ToString();
            string targetValue = parameter.ToString();
            // Matching is by text and ignores case: a value whose ToString is "ABC" matches
            // parameter "abc". A null value or parameter gives false.
            return checkValue.Equals(targetValue, StringComparison.InvariantCultureIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(bool)value)
            {
                // A false value writes nothing back, so clearing one option leaves the bound enum
                // as it was.
                return Binding.DoNothing;
            }

            return Enum.Parse(targetType, parameter.ToString(), true);
        }
    }
}
