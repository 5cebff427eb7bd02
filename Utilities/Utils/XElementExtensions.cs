// Attribute reading for project property extensions.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Linq;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class XElementExtensions
    {
        /// <summary>
        /// The attribute's value converted to T, or the default when the attribute is missing or does not convert.
        /// </summary>
        public static T OptionalAttributeValue<T>(this XElement element, XName name, T defaultValue)
        {
            var attribute = element.Attribute(name);
            if (attribute == null)
            {
                return defaultValue;
            }
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.InvariantCulture, attribute.Value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
