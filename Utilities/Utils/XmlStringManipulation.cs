// Tool settings kept in project properties: a name made fit for an XML element, and a settings
// dictionary stored as base64-encoded XML.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class XmlStringManipulation
    {
        /// <summary>
        /// Every character that an XML name cannot hold becomes '_', and a name that cannot start an
        /// element gets a leading '_'.
        /// </summary>
        public static string Xmlify(string name)
        {
            var sb = new StringBuilder(name.Length + 1);
            foreach (var c in name)
            {
                sb.Append(char.IsLetterOrDigit(c) || c == '_' || c == '-' ? c : '_');
            }
            if (sb.Length == 0 || !(char.IsLetter(sb[0]) || sb[0] == '_'))
            {
                sb.Insert(0, '_');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Decodes base64-encoded XML into a dictionary; text that is not such XML gives null.
        /// </summary>
        public static object XmlStringToObject(string encoded)
        {
            try
            {
                var xml = Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
                var doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(xml);
                return DocToObjectDictionary(doc.DocumentElement);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Each child element becomes an entry: a nested dictionary when it has child elements, else its text.
        /// </summary>
        public static Dictionary<string, object> DocToObjectDictionary(XmlNode node)
        {
            var result = new Dictionary<string, object>();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                bool hasElements = false;
                foreach (XmlNode grandChild in child.ChildNodes)
                {
                    hasElements |= grandChild.NodeType == XmlNodeType.Element;
                }
                result[child.Name] = hasElements ? (object)DocToObjectDictionary(child) : child.InnerText;
            }
            return result;
        }
    }
}
