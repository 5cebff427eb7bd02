namespace Toolchain.XC8ToolchainProvider.XC8Common.GCCProject
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    /// <summary>
    /// Represents a utility class containing new methods for XElement.
    /// </summary>
    public static class XElementExtensions
    {
        /// <summary>
        /// Enumerates all the matching child XElements for a given element
        /// </summary>
        /// <param name="parent">The parent element</param>
        /// <param name="name">The child element being searched for</param>
        /// <returns>An enumeration of all the child elements of type <paramref name="name"/> found in <paramref name="parent"/></returns>
        public static IEnumerable<XElement> GetElements(this XElement parent, string name)
        {
            // Names are matched in the MSBuild namespace only; no match yields an empty sequence.
            return parent.Elements(XName.Get(name, GCCParserConstants.Namespace));
        }

        /// <summary>
        /// Finds the first child XElement for a given element
        /// </summary>
        /// <param name="parent">The parent element</param>
        /// <param name="name">The child element being searched for</param>
        /// <returns>First occurance of the child element of type <paramref name="name"/> found in <paramref name="parent"/></returns>
        public static XElement GetFirstElement(this XElement parent, string name)
        {
            // Returns null when there is no match, which the callers must check.
            return parent.Element(XName.Get(name, GCCParserConstants.Namespace));
        }
        
        /// <summary>
        /// Finds the first attribute for a given <paramref name="parent"/>
        /// </summary>
        /// <param name="parent">The parent XElement</param>
        /// <param name="name">The attribute being searched for</param>
        /// <returns>First occurance of a <paramref name="name"/> attribute found in <paramref name="parent"/></returns>
        public static XAttribute GetAttribute(this XElement parent, string name)
        {
            // The attribute name is looked up without a namespace, and null is returned when it is
            // absent.
            return parent.Attribute(name);
        }
    }
}
