// Attribute reading of the toolchain and project XML.
using System;
using System.Globalization;
using System.Xml.Linq;

namespace ObvaFen.Framework
{
    public static class XElementExtensions
    {
        /// <summary>
        /// The value of an attribute the element must have.
        /// </summary>
        public static string AttributeValue(this XElement element, XName name)
        {
            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
            {
                // A missing required attribute is reported as a FormatException that names both
                // the element and the attribute.
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Element '{0}' has no attribute '{1}'.", element.Name, name));
            }

            return attribute.Value;
        }

        /// <summary>
        /// The default is used only when the attribute is absent; a present but empty attribute
        /// returns an empty string.
        /// </summary>
        public static string OptionalAttributeValue(this XElement element, XName name, string defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? defaultValue : attribute.Value;
        }

        public static bool OptionalAttributeValue(this XElement element, XName name, bool defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            // bool.Parse accepts "true" or "false" in any case. Any other text, including an empty
            // string, throws FormatException.
            return attribute == null ? defaultValue : bool.Parse(attribute.Value);
        }

        public static int OptionalAttributeValue(this XElement element, XName name, int defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            // The number is parsed with the invariant culture, so "1,000" throws FormatException,
            // and a value outside the int range throws OverflowException.
            return attribute == null ? defaultValue : int.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }
    }
}
