/*
 * Builds outlining regions for a text buffer from its curly braces and hands them to the editor as
 * collapsible tags. ReParse scans the whole current snapshot with a stack of open braces linked
 * through PartialParent, and keeps a region for each pair whose braces sit on different lines. It
 * runs once in the constructor and again after each buffer change that produced the current
 * snapshot. It then swaps in the new snapshot and region list and raises TagsChanged for the
 * entire text. GetTags reads those two fields and yields only the regions that overlap the
 * requested lines.
 */
namespace Teltarex.VsIde.AvrStudio.LanguageServices.CodeFolding
{
    using System;
    using System.Collections.Generic;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.Text.Tagging;

    /// <summary>
    /// Folds every brace block that spans more than one line; blocks nest by Level.
    /// </summary>
    internal sealed class OutliningTagger : ITagger<IOutliningRegionTag>
    {
        private const string Ellipsis = "...";
        private readonly ITextBuffer buffer;
        /// <summary>
        /// The snapshot the regions were parsed from; GetTags maps line numbers against it, so it
        /// is replaced together with regions.
        /// </summary>
        private ITextSnapshot snapshot;
        private List<Region> regions = new List<Region>();

        public event EventHandler<SnapshotSpanEventArgs> TagsChanged;

        public OutliningTagger(ITextBuffer buffer)
        {
            this.buffer = buffer;
            this.buffer.Changed += (sender, e) =>
            {
                // Only a change whose After snapshot is still the buffer's current one triggers a
                // reparse, so a burst of edits skips the stale intermediate snapshots.
                if (e.After == buffer.CurrentSnapshot)
                {
                    ReParse();
                }
            };
            ReParse();
        }

        public IEnumerable<ITagSpan<IOutliningRegionTag>> GetTags(NormalizedSnapshotSpanCollection spans)
        {
            if (spans.Count == 0)
            {
                yield break;
            }
            // Both fields are read into locals once, so a reparse that finishes during enumeration
            // cannot pair the old list with the new snapshot.
            List<Region> currentRegions = regions;
            ITextSnapshot currentSnapshot = snapshot;
            // The requested spans may belong to a newer snapshot, so their overall extent is
            // translated onto the parsed snapshot before its line numbers are taken.
            SnapshotSpan entire = new SnapshotSpan(spans[0].Start, spans[spans.Count - 1].End).TranslateTo(currentSnapshot, SpanTrackingMode.EdgeExclusive);
            int startLine = entire.Start.GetContainingLine().LineNumber;
            int endLine = entire.End.GetContainingLine().LineNumber;
            foreach (Region region in currentRegions)
            {
                // A region is kept when its line range overlaps the requested lines at all, not
                // only when it lies wholly inside them.
                if (region.StartLine <= endLine && region.EndLine >= startLine)
                {
                    var start = currentSnapshot.GetLineFromLineNumber(region.StartLine);
                    var end = currentSnapshot.GetLineFromLineNumber(region.EndLine);
                    // The tag starts at the opening brace itself and runs to the end of the
                    // closing brace's line.
                    var span = new SnapshotSpan(start.Start + region.StartOffset, end.End);
                    // Each region starts expanded, is not marked as an implementation region,
                    // shows "..." when collapsed and shows the block's text on hover.
                    yield return new TagSpan<IOutliningRegionTag>(span, new OutliningRegionTag(false, false, Ellipsis, region.HoverText));
                }
            }
        }

        private void ReParse()
        {
            ITextSnapshot newSnapshot = buffer.CurrentSnapshot;
            var newRegions = new List<Region>();
            PartialRegion current = null;
            foreach (var line in newSnapshot.Lines)
            {
                string text = line.GetText();
                for (int i = 0; i < text.Length; i++)
                {
                    // An opening brace pushes a new open block whose parent is the block that was
                    // open before it.
                    if (text[i] == '{')
                    {
                        current = new PartialRegion
                        {
                            StartLine = line.LineNumber,
                            StartOffset = i,
                            Level = current == null ? 1 : current.Level + 1,
                            PartialParent = current
                        };
                    }
                    else if (text[i] == '}' && current != null)
                    {
                        // A block opened and closed on one line gives no region, but it is still
                        // popped below. A closing brace with nothing open is ignored, and braces
                        // still open at the end give no region.
                        if (current.StartLine < line.LineNumber)
                        {
                            // Hover text runs from the opening brace through the closing one: a
                            // brace at offset 4 of a line starting at 100, closed at offset 0 of a
                            // line starting at 150, gives a span from 104 of length 150 + 0 + 1 -
                            // 104 = 47.
                            var startLine = newSnapshot.GetLineFromLineNumber(current.StartLine);
                            newRegions.Add(new Region
                            {
                                StartLine = current.StartLine,
                                StartOffset = current.StartOffset,
                                Level = current.Level,
                                EndLine = line.LineNumber,
                                HoverText = newSnapshot.GetText(new Span(startLine.Start + current.StartOffset, line.Start + i + 1 - (startLine.Start + current.StartOffset)))
                            });
                        }
                        current = current.PartialParent;
                    }
                }
            }

            // The new results are only published after the scan completes, so GetTags never sees a
            // partly built list.
            snapshot = newSnapshot;
            regions = newRegions;
            var handler = TagsChanged;
            if (handler != null)
            {
                // The whole snapshot is reported as changed, since any region may have moved.
                handler(this, new SnapshotSpanEventArgs(new SnapshotSpan(newSnapshot, 0, newSnapshot.Length)));
            }
        }
    }
}
