/*
 * Turns a notification severity into a WPF color name for binding: Informational gives Gray,
 * Warning gives Yellow and Error gives Red. ConvertBack ignores its input and returns 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ObvaFen.Services;

namespace Teltarex.AVRStudio.Branding.SolteLio.ViewModel
{
    [ValueConversion(typeof(object), typeof(string))]
    public class SeverityToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            
            // Null, or a value of another type, falls back to Informational and so yields Gray.
            NotificationSeverity severity = value is NotificationSeverity ? (NotificationSeverity)(value) : NotificationSeverity.Informational;
                

            switch (severity)
            {
                   case NotificationSeverity.Informational:
                        return "Gray";
                   case NotificationSeverity.Warning:
                        return "Yellow";
                   case NotificationSeverity.Error:
                        return "Red";
                   // Any other severity value shows as Yellow, the same as Warning.
                   default:
                        return "Yellow";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }

       

    }
}
