/*
 * Maps a double to an arrow glyph for a button. NaN gives ▲ and any other number gives ▼, while
 * ConvertBack always returns 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Teltarex.AVRStudio.Branding.SolteLio.ViewModel
{
    public class TextWrappingToButtonContentConvertor : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            // A non-double value, including null, counts as 0 and so shows ▼.
            var f = value is double ? (double) value : 0d;
            return double.IsNaN( f ) ? "▲" : "▼";
        }

        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return 0d;
        }
    }
}
