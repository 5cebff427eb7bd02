/*
 * Rescans an open editor's text for comment tasks after its buffer changes and replaces that
 * file's entries in the task list. The constructor subscribes to the editor-created event. For
 * each editor whose content type is registered, buffer changes go through a delayed executor keyed
 * by view. The queued scan clears the file's old tasks and adds the newly found ones.
 */
using Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.Services;
using System.Linq;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text;
using InternalServices = Teltarex.VsIde.AvrStudio.LanguageServices.Packages.InternalServices;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList
{
    internal class EditorListener
    {
        InternalServices.DelayedRequestExecutor<IWpfTextView> delayedRequestExecutor;

        TaskListManager tasksManager;

        internal EditorListener(TaskListManager tasksManager)
        {
            this.tasksManager = tasksManager;
            this.delayedRequestExecutor = new InternalServices.DelayedRequestExecutor<IWpfTextView>(1000);
            InternalServices.EventsManager.EditorCreated += EventsManager_EditorCreated;
        }

        private void EventsManager_EditorCreated(object sender, InternalServices.EditorCreatedEventArgs e)
        {
	        ITextBuffer textBuffer = e.EditorView.TextBuffer;
	        string contentType = textBuffer.ContentType.DisplayName;
            // Editors whose content type has no registered language get no change handler, so they
            // never produce tasks.
            if(!LanguageServicesFactory.LanguageAnalysisAbstractFactory.IsLanguageRegistered(contentType))
                return;
            // One finder is made per editor and reused by every change-handler call for that
            // buffer.
            CommentTaskFinder commentTaskFinder = CommentTaskFinderFactory.CreateByContentType(contentType);
            textBuffer.Changed += (s, args) => this.QueueCommentTaskFind(e.EditorView, commentTaskFinder);
        }

        private void QueueCommentTaskFind(IWpfTextView view, CommentTaskFinder commentTaskFinder)
        {
            this.delayedRequestExecutor.Add(view, () => ExtractTasksFromLastModifiedEditorText(view, commentTaskFinder));
        }

        private void ExtractTasksFromLastModifiedEditorText(IWpfTextView view, CommentTaskFinder commentTaskFinder)
        {
            string filePath = GetFileNameFromView(view);
            string text = view.TextBuffer.CurrentSnapshot.GetText();

            // The tasks are materialised before the old tasks are cleared. When the view has no
            // document, filePath is an empty string, and tasks are cleared and added under that
            // key.
            var tasks = commentTaskFinder.FindCommentTasks(filePath, text).ToArray();
            this.tasksManager.ClearTasksAssociatedWithDocument(filePath);
            this.tasksManager.AddTasks(filePath, tasks);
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
