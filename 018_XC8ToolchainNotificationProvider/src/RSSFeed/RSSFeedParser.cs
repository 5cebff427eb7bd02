/*
 * Turns RSS XML text into an UpdateInformation. It picks the first item whose title equals a fixed
 * string and fills the record from that item's child elements. The version number is cut out of
 * the item's link.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace XC8ToolchainNotificationProvider.RSSFeed
{
    public class RSSFeedParser
    {
        public object DeserializeInfoFromString(string xmlData, Type type)
        {
            UpdateInformation updateInformationObject = new UpdateInformation();
            try
            {
               // When no item matches, First throws InvalidOperationException. When an item lacks
               // a title, description, link or pubDate element, reading its Value throws
               // NullReferenceException. The catch rethrows either one to the caller.
               updateInformationObject = (from obj in XElement.Parse(xmlData).Descendants("item").Where(obj => obj.Element("title").Value.Equals("MPLAB XC8 ReadMe"))
                                          select new UpdateInformation()
                                          {
                                              Description = obj.Element("description").Value,
                                              Link = obj.Element("link").Value,
                                              Title = obj.Element("title").Value,
                                              PublicationDate = obj.Element("pubDate").Value,
                                              Version = GetLatestVersion(obj.Element("link").Value),
                                              Name = GetName(obj.Element("title").Value)
                                          }).First();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return updateInformationObject;
        }

        private string GetName(string value)
        {
            return "XC8 Compiler";
        }

        private string GetLatestVersion(string value)
        {
            // The pattern matches "-v", then optional spaces, digits and dots, then optional
            // spaces. For example, a link ending "notes-v2.36" matches "-v2.36", and stripping
            // every character except digits and dots leaves "2.36". Without a match, the whole
            // link is returned unchanged.
            Regex versionRegExp = new Regex("-v[\\s]*[0-9.]*[\\s]*");
            Match m = versionRegExp.Match(value);
            if (m.Success)
            {
                value = Regex.Replace(m.Value, @"[^0-9.]+", string.Empty);
            }

            return value;
        }

        public T DeserializeInfoFromString<T>(string xmlData)
        {
            // Casts the boxed result to T, so any T other than UpdateInformation throws
            // InvalidCastException.
            return (T)DeserializeInfoFromString(xmlData, typeof(T));
        }
    }
}
