using System;
using System.Web;
using System.Xml;

namespace Teltarex.VsIde.AvrStudio.Branding.AvrStartPage
{
    /// <summary>
    /// Converter to convert source url containing escape sequences to the string with converted symbols
    /// </summary>
    public class UrlConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts the specified value to the string with converted symbols (escaping)
        /// </summary>
        /// <param name="value"> value to be converted </param>
        /// <param name="targetType"> target type </param>
        /// <param name="parameter"> culture parameter</param>
        /// <param name="culture"> culture parameter</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only XML nodes are converted; any other value yields null.
            XmlLinkedNode node = value as XmlLinkedNode;
            // Non-ASCII characters become '?' in the ASCII round trip, then spaces and other
            // unsafe characters are percent-encoded. Example: "a b.htm" gives "a%20b.htm".
            if (node != null)
            {
                //InnerText's escape is already done by xml parserEscapeUriString
                try
                {
                    //return value if throws exception while converting URL and keep the VS 
                    //not to crashed 
                    return Uri.EscapeUriString(System.Text.Encoding.UTF8.GetString(System.Text.Encoding.ASCII.GetBytes(node.InnerText)));
                }
                catch (Exception)
                {
                    // If escaping throws, the unescaped text is used so the binding still gets a
                    // value.
                    return node.InnerText;
                }
            }

            return null;
        }

        /// <summary>
        /// Converts the specified string back
        /// </summary>
        /// <param name="value"> value to be converted </param>
        /// <param name="targetType"> target type </param>
        /// <param name="parameter"> culture parameter</param>
        /// <param name="culture"> culture parameter</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
