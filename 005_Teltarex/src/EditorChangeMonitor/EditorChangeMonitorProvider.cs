/*
 * Tells the rest of the language services when a code document editor opens and closes. MEF picks
 * up the exported listener; on each new view it raises the editor-created event at once, then
 * raises the editor-closed event with the view's file path when the view closes.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using InternalServices = Teltarex.VsIde.AvrStudio.LanguageServices.Packages.InternalServices;
using Microsoft.VisualStudio.Text;
using Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.Services;

namespace EditorChangeMonitor
{
    [Export(typeof(IWpfTextViewCreationListener))]
    [ContentType("code")]
    [TextViewRole(PredefinedTextViewRoles.Document)]
    public class EditorChangeMonitorProvider : IWpfTextViewCreationListener
    {
        public void TextViewCreated(IWpfTextView textView)
        {
            InternalServices.EventsManager.RaiseEditorCreated(new InternalServices.EditorCreatedEventArgs() { EditorView = textView });
            string filePathForView = GetFileNameFromView(textView);
            // The path is read here, when the view is created, so the closed event carries the
            // path the view had at that moment, or an empty string if it had no document.
            textView.Closed += (sender, args) =>
                InternalServices.EventsManager.RaiseEditorClosed(new InternalServices.EditorClosedEventArgs() { FilePath = filePathForView });
        }

		private string GetFileNameFromView(IWpfTextView view)
		{
			ITextDocument textDoc;

			if (!view.TextDataModel.DocumentBuffer.Properties.TryGetProperty(typeof(ITextDocument), out textDoc))
			{
				return string.Empty;
			}

			if(textDoc == null || textDoc.TextBuffer == null)
				return string.Empty;

			return textDoc.FilePath;
		}
    }
}
