using System;
using System.Windows.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Globalization;

namespace Teltarex.AVRStudio.StartPage.RSSFeedReader
{
    /// <summary>
    /// Converter class for coverting html to text
    /// </summary>
    public class HtmlToTextConverter : IValueConverter
    {
        /// <summary>
        /// Convers the string with html to text.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType = null, object parameter = null, CultureInfo culture = null)
        {
            var text = value as string;

            // Null, non-string and whitespace-only values are returned unchanged.
            if (string.IsNullOrWhiteSpace(text))
            {
                return value;
            }

            // Decoding comes first, so encoded tags are stripped too: "&lt;b&gt;x&lt;/b&gt;"
            // becomes "x". Here &nbsp; is already decoded to U+00A0, which \s matches below.
            text = HttpUtility.HtmlDecode(text);
            var textWithoutHtml = RemoveHtmlRegex.Replace(text, "");
            var textWithoutDuplicatedSpaces = textWithoutHtml.Trim();
            // Example: "<p>Hi&nbsp;&nbsp; there</p>" gives "Hi there".
            return SpaceCleanupRegex.Replace(textWithoutDuplicatedSpaces, " ");
        }

        /// <summary>
        /// Converting back is not supported
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This regex removes all characters bracketed with <> in string with HTML
        /// as it is assumed that characters placed in brackets are HTML tags and should not be displayed.
        /// </summary>
        private static readonly Regex RemoveHtmlRegex = new Regex(@"<[^>]+>|&nbsp;|&#\d+;", RegexOptions.Compiled);

        /// <summary>
        /// This regex replaces all double spaces with one space. It prevents text queezing in WrapPanel.
        /// </summary>
        private static readonly Regex SpaceCleanupRegex = new Regex(@"\s{2,}", RegexOptions.Compiled);
    }
}
