using System;
using System.Xml.Linq;

namespace Teltarex.VsIde.AvrStudio.Services.ToolService
{
    public class ParserUtils
    {

        /// <summary>
        /// Looks up a child XElement by name, ignoring case, and returns the value of the element.
        /// If the default value provided is non-nullable, that will also define the return type.
        /// </summary>
        /// <param name="parent">The element to search in.</param>
        /// <param name="name">The name of the element to look up.</param>
        /// <param name="defaultValue">The value to return if the element is not found.</param>
        /// <returns>The element's value or the default value if the element is not found.</returns>
        public static string GetElementValue(XElement parent, string name,
          string defaultValue)
        {
            XElement e = ElementsIgnoreCase(parent, name);
            return e != null ? e.Value : defaultValue;
        }

        public static bool GetElementValue(XElement parent, string name,
          bool defaultValue)
        {
            XElement e = ElementsIgnoreCase(parent, name);
            // Only a value equal to "true" in any case counts as true; "1", "yes" or " true" with
            // surrounding spaces all read as false, unlike the attribute version, which trims
            // first.
            return e != null ? e.Value.ToLower().Equals("true") : defaultValue;
        }

        public static int GetElementValue(XElement parent, string name,
          int defaultValue)
        {
            XElement e = ElementsIgnoreCase(parent, name);
            int v;
            // A present element whose text is not a valid integer, or overflows Int32, yields the
            // default just as a missing element does.
            return e != null && int.TryParse(e.Value, out v) ? v : defaultValue;
        }

        public static bool GetElementValue(XElement parent, string name,
          out string value)
        {
            var e = ElementsIgnoreCase(parent, name);
            if (e != null)
            {
                value = e.Value;
                return true;
            }
            // The out value is set to empty rather than null on a miss, so callers must use the
            // return value to tell a missing element from an empty one.
            value = "";
            return false;
        }

        /// <summary>
        /// Returns an integer converted from a value of an element. If
        /// the value is not present, it returns the supplied default value.
        /// </summary>
        /// <param name="element">The element to read from</param>
        /// <param name="defaultValue">The value to use if the element is absent</param>
        public static int GetElementValue(XElement element, int defaultValue)
        {
            int result;
            // A null element is allowed here and gives the default, so callers can pass an
            // optional lookup result straight in.
            return element != null && int.TryParse(element.Value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// Looks up an XAttribute by name, ignoring case, and returns the value of the attribute.
        /// If the default value provided is non-nullable, that will also define the return type.
        /// </summary>
        /// <param name="parent">The element to search in.</param>
        /// <param name="name">The name of the attribute to look up.</param>
        /// <param name="defaultValue">The value to return if the attribute is not found.</param>
        /// <returns>The attribute's value or the default value if the attribute is not found.</returns>
        public static string GetAttributeValue(XElement parent, string name,
          string defaultValue)
        {
            XAttribute e = AttributesIgnoreCase(parent, name);
            return e != null ? e.Value : defaultValue;
        }
        public static bool GetAttributeValue(XElement parent, string name,
          bool defaultValue)
        {
            XAttribute e = AttributesIgnoreCase(parent, name);
            // Whitespace is trimmed before comparing, so " True " reads as true; any other text,
            // including "1", reads as false rather than falling back to the default.
            return e != null ? e.Value.Trim().ToLower().Equals("true") : defaultValue;
        }

        public static int GetAttributeValue(XElement parent, string name,
          int defaultValue)
        {
            XAttribute e = AttributesIgnoreCase(parent, name);
            int v;
            return e != null && int.TryParse(e.Value, out v) ? v : defaultValue;
        }
        public static XElement ElementsIgnoreCase(XContainer container, XName name)
        {
            // Returns the first match in document order; later siblings with the same name in
            // another casing are ignored. Only direct children are searched.
            foreach (var element in container.Elements())
            {
                // The namespace must match exactly; only the local name ignores case, so a plain
                // string name finds only elements with no namespace.
                if (element.Name.NamespaceName ==
                  name.NamespaceName &&
                  string.Equals(element.Name.LocalName, name.LocalName,
                  StringComparison.OrdinalIgnoreCase))
                {
                    return element;
                }
            }
            return null;
        }

        public static XAttribute AttributesIgnoreCase
          (XElement element, XName name)
        {
            // Same rule as for elements: first attribute match wins, namespace compared exactly.
            foreach (var attribute in element.Attributes())
            {
                if (attribute.Name.NamespaceName ==
                  name.NamespaceName &&
                  string.Equals(attribute.Name.LocalName, name.LocalName,
                  StringComparison.OrdinalIgnoreCase))
                {
                    return attribute;
                }
            }
            return null;
        }
    }
}
