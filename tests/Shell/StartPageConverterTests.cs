/*
 * Checks three start page converters. HTML becomes plain text with entities decoded and whitespace
 * collapsed, a link element becomes an escaped URL, and installation placeholders in an XML tree
 * are replaced by branding values. The constructor installs the WPF types the converters depend on
 * before each test.
 */
using System.Collections.ObjectModel;
using System.Xml;
using Teltarex.AVRStudio.StartPage.RSSFeedReader;
using Teltarex.VsIde.AvrStudio.Branding.AvrStartPage;
using Teltarex.VsIde.AvrStudio.Utils;
using Xunit;

namespace Tests.Shell
{
    public class StartPageConverterTests
    {
        public StartPageConverterTests()
        {
            WpfStandIn.Install();
        }

        [Fact]
        public void HtmlBecomesPlainTextWithSingleSpaces()
        {
            // "Hi&nbsp;&nbsp; there," collapses to "Hi there,". The "\n " run becomes one space,
            // and "&lt;i&gt;kit&lt;/i&gt;" is decoded and then stripped to "kit".
            Assert.Equal("Hi there, new kit", new HtmlToTextConverter().Convert("<p>Hi&nbsp;&nbsp; there,</p>\n <b>new</b> &lt;i&gt;kit&lt;/i&gt;"));
            Assert.Null(new HtmlToTextConverter().Convert(null));
        }

        [Fact]
        public void LinkTextIsEscapedAndOtherValuesGiveNull()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<link>http://127.0.0.1/getting started.htm</link>");

            // The space in the element's text is escaped as %20.
            Assert.Equal("http://127.0.0.1/getting%20started.htm", new UrlConverter().Convert(doc.DocumentElement, null, null, null));
            // A plain string, not an XML node, gives null even though it looks like a URL.
            Assert.Null(new UrlConverter().Convert("http://127.0.0.1/a b", null, null, null));
        }

        [Fact]
        public void InstallationPlaceholdersTakeTheBrandingNames()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<page><title>Welcome to {Installation:ProductName}</title><item><v>{Installation:Version}</v><p>{Installation:Product}</p></item></page>");

            // The converter rewrites the nodes in place, so its return value isn't needed.
            new ProductNameConverter().Convert(new ReadOnlyCollection<XmlNode>(new XmlNode[] { doc.DocumentElement }), null, null, null);

            Assert.Equal("Welcome to " + Branding.DisplayName, doc.SelectSingleNode("//title").InnerText);
            // The version placeholder takes only major and minor, as in "7.0".
            Assert.Equal(Branding.Version.ToString(2), doc.SelectSingleNode("//v").InnerText);
            Assert.Equal(Branding.ProductName, doc.SelectSingleNode("//p").InnerText);
        }
    }
}
