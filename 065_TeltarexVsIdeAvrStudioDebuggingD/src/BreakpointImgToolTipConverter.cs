/*
 * Converts a bound value to a WPF Visibility: a non-empty string gives Visible, while null, an
 * empty string or any non-string gives Hidden, so the element keeps its layout space. Converting
 * back is not supported.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class BreakpointImgToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string && !string.IsNullOrEmpty(value as string))
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
