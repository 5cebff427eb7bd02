/*
 * Contracts for reading per-line hit counts of the visible editor lines and turning them into
 * glyphs, placed from a start Y coordinate by line height.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Text;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.LineHitCount
{
    interface IHitCountGlyphCreator
    {
        List<GlyphData> GetHitCountGlyphs(uint[] hitCountData, double startYCoOrdinate, double heightOfLine);
    }

    public interface ILineHitCountManager
    {
        uint[] GetHitCountDataForGivenRangeOfLines(int firstVisibleLine, int lastVisibleLine);
        bool IsFileModified(ITextSnapshot textSnapshot);
    }
}
