namespace Teltarex.VsIde.AvrStudio.LanguageServices.CodeFolding
{
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.Text.Tagging;

    /// <summary>
    /// this class implements the ITag interface and is the tag
    /// that marks an outlining region in the text stream
    /// </summary>
    internal class OutlineTag : ITag
    {
        /// <summary>
        /// Carries no data. The tag marks an outlining region only by its span.
        /// </summary>
        public OutlineTag()
            : base()
        { }
    }
}
