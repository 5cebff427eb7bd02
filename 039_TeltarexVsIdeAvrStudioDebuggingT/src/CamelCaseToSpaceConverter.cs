/*
 * Converts a KitModeProperties.KitMode value into display text by splitting its enum name where
 * the letter case changes; the conversion works one way only and ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.Text.RegularExpressions;
using Teltarex.VsIde.AvrStudio.Services.TargetService;

namespace Teltarex.VsIde.AvrStudio.Debugging.TargetView
{
    public class CamelCaseToSpaceConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return SplitCamelCase(((KitModeProperties.KitMode)value).ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public static string SplitCamelCase(string str)
        {
            // The inner pass splits an uppercase run from a following capitalised word, so
            // "USBMode" becomes "USB Mode". The outer pass splits a lowercase letter from the next
            // non-lowercase character, so "DataGateway" becomes "Data Gateway". Digits count as
            // non-lowercase.
            return Regex.Replace(
                Regex.Replace(
                    str,
                    @"(\P{Ll})(\P{Ll}\p{Ll})",
                    "$1 $2"
                ),
                @"(\p{Ll})(\P{Ll})",
                "$1 $2"
            );
        }
    }
}
