using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.LineHitCount
{
    /// <summary>
    /// Builds one label glyph for each line with a nonzero hit count. Zero-count lines get no glyph
    /// but still take up vertical space.
    /// </summary>
    class HitCountGlyphCreator : IHitCountGlyphCreator
    {
        /// <summary>
        /// This  the width of the margin for which the glyphs are going to displayed.
        /// </summary>
        private const double GlyphWidth = 40;

        /// <summary>
        /// Gets the collection glyphs which need to display based on fed the hit count data.
        /// </summary>
        /// <param name="hitCountData">hit count ranges for which the glyphs are required </param>
        /// <param name="startYCoOrdinate">
        /// This Y coordinate and all other coordinates added to it should be
        /// in WPF device independent pixels. these are the virtual pixels. UI elements automatically handle
        /// the conversion from device independent pixels to actual pixels in the system and
        /// hence we should alwasy deal with only device independent pixels.
        /// </param>
        /// <param name="heightOfLine">
        /// Height of line is also in the WPF device independent pixel level.
        /// </param>
        /// <returns>Collection of glyphs</returns>
        public List<GlyphData> GetHitCountGlyphs(uint[] hitCountData, double startYCoOrdinate,
                                                 double heightOfLine)
        {
            // hitCountData must not be null. An empty array yields an empty list.
            int sizeOfData = hitCountData.Length;
            var glyphList = new List<GlyphData>();
            for (int i = 0; i < sizeOfData; i++)
            {
                if (hitCountData[i] != 0)
                {
                    var glyph = CreateGlyph(heightOfLine, hitCountData[i]);
                    glyphList.Add(new GlyphData(glyph, startYCoOrdinate));
                }
                // The offset advances for every line, zero-count lines included, so each glyph
                // stays level with its own line. Example: start -8 and height 24 put the third
                // line's glyph at 40.
                startYCoOrdinate +=  heightOfLine;
            }
            return glyphList;
        }

        private Label CreateLabelGlyph(double heightOfLine, string hitCount)
        {
            // Width matches the 40-wide margin. Height is two less than the line height, which
            // leaves a gap between stacked labels. A line height under 2 gives a negative Height,
            // and WPF rejects that.
            return new Label
            {
                Width = GlyphWidth,
                Background = Brushes.PowderBlue,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Height = heightOfLine - 2,
                Content = hitCount.ToString(CultureInfo.InvariantCulture)
            };
        }

        private Label CreateGlyph(double heightOfLine, uint hitCount)
        {
            return CreateLabelGlyph(heightOfLine, hitCount.ToString(CultureInfo.InvariantCulture));
        }
    }

    class GlyphData
    {
        public UIElement GlyphElement { get; private set; }
        public double TopOfElement { get; private set; }

        public GlyphData(UIElement glyphElement, double topOfElement)
        {
            GlyphElement = glyphElement;
            TopOfElement = topOfElement;
        }
    }
}
