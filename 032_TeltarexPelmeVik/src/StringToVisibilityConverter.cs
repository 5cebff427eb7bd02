using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Teltarex.PelmeVik
{
    /// <summary>
    /// A non-empty string shows the element; an empty one collapses it.
    /// </summary>
    public class StringToVisibilityConverter : IValueConverter
    {
        public virtual Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? Visibility.Collapsed : Visibility.Visible;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
