/*
 * Exports an outlining tagger provider through MEF for buffers of the GCC content type. It creates
 * the tagger lazily and keeps one per buffer.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Text.Tagging;
using Teltarex.VsIde.AvrStudio.LanguageServices.CodeFolding;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.CodeFolding
{
    [Export(typeof(ITaggerProvider))]
    [TagType(typeof(IOutliningRegionTag))]
    [ContentType("GCC")]
    internal sealed class OutliningTaggerProvider : ITaggerProvider
    {
        #region ITaggerProvider Members

        public ITagger<T> CreateTagger<T>(ITextBuffer buffer) where T : ITag
        {
            Func<ITagger<T>> sc = delegate() { return new OutliningTagger(buffer) as ITagger<T>; };
            // The property is keyed by the type ITagger<T>, so the delegate runs only when a
            // buffer has no tagger of that type yet. Later calls get the tagger already stored.
            return buffer.Properties.GetOrCreateSingletonProperty<ITagger<T>>(sc);
        }

        #endregion
    }
}
