using System.ComponentModel.Composition;
using Teltarex.VsIde.AvrStudio.Debugging.TraceView.CodeHighlighting;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.LineHitCount
{
    /// <summary>
    /// Export a <see cref="IWpfTextViewMarginProvider"/>, which returns an instance of the margin for the editor
    /// to use.
    /// 
    /// The Name/Position of available buildin margins can be found here:
    /// http://msdn.microsoft.com/en-us/library/ms245806.aspx
    /// To avoid unnecessary checks, ContentTypeAttribute is set to <code>text</code>, meaning the margin is
    /// applicable on all file types.
    /// </summary>
    [Export(typeof(IWpfTextViewMarginProvider))]
    [MarginContainer(PredefinedMarginNames.LeftSelection)]
    [ContentType("code")]
    [ContentType("text")]
    [TextViewRole(PredefinedTextViewRoles.Editable)]
    internal sealed class LineHitCountMarginFactory : IWpfTextViewMarginProvider
    {
        #region IWpfTextViewMarginProvider Members

        /// <summary>
        /// Creates an <see cref="IWpfTextViewMargin"/> for the given <see cref="IWpfTextViewHost"/>.
        /// </summary>
        /// <param name="textViewHost">The <see cref="IWpfTextViewHost"/> for which to create the <see cref="IWpfTextViewMargin"/>.</param>
        /// <param name="containerMargin">The margin that will contain the newly-created margin.</param>
        /// <returns>The <see cref="IWpfTextViewMargin"/>.</returns>
        /// <remarks>
        /// Return null if the margin is not needed (e.g. due to some option being unset at the point
        /// the margin is created).
        /// </remarks>
        public IWpfTextViewMargin CreateMargin(IWpfTextViewHost textViewHost, IWpfTextViewMargin containerMargin)
        {
            // One manager, glyph creator and margin are created per editable text view. The
            // manager is keyed by the document path of the view's buffer, and constructing it runs
            // UpdateHash for that path.
            var lineHitCountManager = new LineHitCountManager(CodeCoverHelper.GetTextDocumentPath(
                        textViewHost.TextView.TextBuffer));

            var hitCountGlyphCreator = new HitCountGlyphCreator();

            // Never returns null. Showing or hiding is left to the margin, which subscribes at
            // construction and unsubscribes when the view closes.
            return new LineHitCountMargin(textViewHost.TextView, lineHitCountManager, hitCountGlyphCreator);
        }

        #endregion
    }
}
