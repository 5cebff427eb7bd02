/*
 * Narrows the inherited string-to-visibility conversion. An element stays visible only if the base
 * converter says Visible and the development environment can hand back the example-selection
 * automation object; otherwise it collapses.
 */
using System;
using System.Windows;
using EnvDTE80;
using EnvDTE;


namespace Teltarex.PelmeVik
{
    public class AsfStringToVisibilityConverter : StringToVisibilityConverter
    {
        public override Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            var s = (String)value;
            if ((Visibility)base.Convert(value, targetType, parameter, culture) == Visibility.Visible && IsASFInstalled())
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        private bool IsASFInstalled()
        {
            var ret = false;
            try
            {
                // Any failure while looking up the environment or the object counts as not
                // installed, so the converter never throws from here.
                var env = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(DTE)) as DTE;
                if (env != null)
                {
                    ret = env.GetObject("AsfExampleProjectSelection.Automation") != null;
                }
            }
            catch ( Exception)
            {
                ret = false;
            }
            return ret;
        }
    }
}
