using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using Teltarex.AVRStudio.StartPage.RSSFeedReader;
using Teltarex.VsIde.AvrStudio.Utils.Help;
using Microsoft.VisualStudio.Help.Runtime;
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections.Generic;

namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{

    /// <summary>IVsSearchItemResult object to represent a single help search result.</summary>
    public class HelpSearchResult : IVsSearchItemResult
    {
        #region private const members
        /// <summary>
        /// Persisted form is four fields joined by this separator, in the order title, id,
        /// description, tooltip. Example: title "A|B&amp;C" is saved as "A&amp;#124B&amp;amp;C".
        /// </summary>
        private const string Separator = "|";
        private const string Escape = "&";
        private const string EscapedSeparator = "&#124";
        private const string EscapedEscape = "&amp;";
        /// <summary>
        /// Cached tooltip text; it is filled lazily from Topic when empty.
        /// </summary>
        private string toolTip;
        #endregion
        /// <summary>Constructor.</summary>
        /// <param name="topic">Topic associated with this search result.</param>
        /// <param name="provider">The search provider that generated this result.</param>
        public HelpSearchResult(Topic topic, HelpSearchProvider provider)
        {
            DisplayText = topic.Title;
            Topic = topic;
            Description = topic.Description;
            Icon = provider.ResultsIcon;
            SearchProvider = provider;
            ID = topic.Id;
            // Fetches and converts the topic content while the result is built, not when it is
            // first shown.
            Tooltip = GetTopicAsString(Topic);
        }
        #region private methods
        /// <summary>Gets the topic as string.</summary>
        /// <param name="topic">The topic.</param>
        /// <returns>Topic as string</returns>
        private static string GetTopicAsString(ITopic topic)
        {
            // Content that is not a Stream yields an empty tooltip.
            Stream stream = topic.FetchContent() as Stream;

            if (stream == null)
            {
                return String.Empty;
            }

            // XDocument.Load needs well-formed XML; topic content that is not well-formed throws
            // here.
            XDocument doc = XDocument.Load(stream);
            //Remove all meta,title, div class sections
            List<XElement> nodes = doc.XPathSelectElements("//meta").ToList();
            if (nodes.Any())
            {
                nodes.Remove();
            }
            nodes = doc.XPathSelectElements("//title").ToList();
            if (nodes.Any())
            {
                nodes.Remove();
            }
            // This is a substring test on the class attribute, so class "subtitle" is removed as
            // well.
            nodes = doc.XPathSelectElements("//*[contains(@class, 'title')]").ToList();
            if (nodes.Any())
            {
                nodes.Remove();
            }
            nodes = doc.XPathSelectElements("//*[contains(@class, 'related-links')]").ToList();
            if (nodes.Any())
            {
                nodes.Remove();
            }
            HtmlToTextConverter htmlToText = new HtmlToTextConverter();
            // The converter receives the serialized document; a result that is not a string gives
            // an empty tooltip.
            string content = htmlToText.Convert(doc.ToString(), null, null, null) as string;
            if (content == null)
            {
                return string.Empty;
            }
            return content;
        }
        #endregion

        /// <summary>Constructor.</summary>
        /// <param name="provider">The provider that generated this search result.</param>
        public HelpSearchResult(IVsSearchProvider provider)
        {
            // Used when restoring from persisted data; Topic stays null, so the tooltip comes only
            // from the saved text.
            SearchProvider = provider;
        }

        #region IVsSearchItemResult public members
        /// <summary>Topic for the search result.</summary>
        public Topic Topic { get; private set; }
        /// <summary>Gets the search result associated with the persistence data, or null if the search result cannot be created.</summary>
        /// <param name="persistenceData">The persistence data string.</param>
        /// <param name="provider">The provider to tie the result to.</param>
        /// <returns>Search result</returns>
        public static HelpSearchResult FromPersistenceData(string persistenceData, HelpSearchProvider provider)
        {
            // Separators inside fields are escaped, so any count other than four means the data is
            // malformed.
            string[] searchItemResultSection = persistenceData.Split(new[] { Separator }, StringSplitOptions.None);
            if (searchItemResultSection.Length != 4)
            {
                return null;
            }
            string display = UnescapePersistenceString(searchItemResultSection[0]);
            string id = UnescapePersistenceString(searchItemResultSection[1]);
            string description = UnescapePersistenceString(searchItemResultSection[2]);
            string tooltip = UnescapePersistenceString(searchItemResultSection[3]);
            // Title and id are required; the id is what InvokeAction opens.
            if (String.IsNullOrEmpty(display) || String.IsNullOrEmpty(id))
            {
                return null;
            }
            return new HelpSearchResult(provider) { Description = description, DisplayText = display, ID = id, Tooltip = tooltip };
        }

        /// <summary>Escapes a string for saving in the persistence string.</summary>
        /// <param name="text">The text to escape.</param>
        /// <returns>The escaped string.</returns>
        private static string EscapePersistenceString(string text)
        {
            // Null is saved as an empty field, and restoring turns an empty field back into null.
            if (text == null)
            {
                return String.Empty;
            }
            var sb = new StringBuilder(text);
            // The escape character must be doubled before separators are replaced, or the & inside
            // each inserted &#124 would be escaped a second time.
            sb.Replace(Escape, EscapedEscape);
            sb.Replace(Separator, EscapedSeparator);
            return sb.ToString();
        }

        /// <summary>Unescapes a string.</summary>
        /// <param name="text">The text to unescape.</param>
        /// <returns>The unescaped string.</returns>
        private static string UnescapePersistenceString(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return null;
            }
            var sb = new StringBuilder(text);
            // Undoes escaping in the reverse order, so saved text such as "&amp;#124" comes back
            // as "&#124".
            sb.Replace(EscapedSeparator, Separator);
            sb.Replace(EscapedEscape, Escape);
            return sb.ToString();
        }

        #region private members
        /// <summary>ID.</summary>
        private string ID { get; set; }
        #endregion

        /// <summary>A method that invokes the action to be performed when this item is executed. DO NOT CALL THIS METHOD DIRECTLY outside the search subsystem.</summary>
        public void InvokeAction()
        {
            // The topic is opened by id with the locale fixed at en-us, whatever the UI culture
            // is.
            HelpViewer.OpenFromId(ID, "en-us", "500");
        }
        /// <summary>Description.</summary>
        public string Description { get; private set; }

        /// <summary>DisplayText.</summary>
        public string DisplayText { get; private set; }

        /// <summary>Icon.</summary>
        public IVsUIObject Icon { get; private set; }

        /// <summary>Persistence data.</summary>
        public string PersistenceData { get { return string.Join(Separator, new[] { EscapePersistenceString(DisplayText), EscapePersistenceString(ID), EscapePersistenceString(Description), EscapePersistenceString(Tooltip) }); } }

        /// <summary>Provider that generated this result.</summary>
        public IVsSearchProvider SearchProvider { get; set; }

        /// <summary>Tooltip.</summary>
        public string Tooltip
        {
            get
            {
                // Fetched only when a Topic exists; an empty result is not told apart from unset,
                // so it is fetched again on each access.
                if (String.IsNullOrEmpty(toolTip) && Topic != null)
                {
                    return toolTip = GetTopicAsString(Topic);
                }
                else if (!String.IsNullOrEmpty(toolTip))
                {
                    return toolTip;
                }
                // Restored results with no saved tooltip end up here.
                return String.Empty;
            }
            private set
            {
                toolTip = value;
            }
        }
        #endregion
    }
}
