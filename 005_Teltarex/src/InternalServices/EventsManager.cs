/*
 * Relays editor and project notifications across the process: producers call a Raise method, which
 * invokes the matching static event synchronously on the calling thread with a null sender.
 * Handlers stay attached until they unsubscribe, since the events are static.
 */
using System;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.InternalServices
{
    public class EditorClosedEventArgs : EventArgs
    {
        public string FilePath { get; set; }
    }

    public class EditorCreatedEventArgs : EventArgs
    {
        public IWpfTextView EditorView { get; set; }
    }

    public class EditorTextChangedEventArgs : EventArgs
    {
        public IWpfTextView EditorView { get; set; }        
        public TextContentChangedEventArgs Contents { get; set; }
    }

    public static class EventsManager
    {
        public static event EventHandler<EditorTextChangedEventArgs> EditorTextChanged;
        public static event EventHandler<EditorClosedEventArgs> EditorClosed;
        public static event EventHandler<EditorCreatedEventArgs> EditorCreated;
        /// <summary>
        /// SolutionEventsDispatcher raises ProjectLoaded when a project opens and ProjectUnloaded
        /// when one is about to close.
        /// </summary>
        public static event EventHandler<ProjectEventArgs> ProjectLoaded;
        public static event EventHandler<ProjectEventArgs> ProjectUnloaded;
     
        public static void RaiseEditorTextChanged(EditorTextChangedEventArgs e)
        {
            // Each Raise method checks for subscribers first, so with none the call does nothing.
            // An exception thrown by a handler propagates to the caller.
            if (EditorTextChanged != null)
            {
                EditorTextChanged(null, e);
            }
        }

        public static void RaiseEditorCreated( EditorCreatedEventArgs e)
        {
            if (EditorCreated != null)
            {
                EditorCreated(null, e);
            }
        }

        public static void RaiseEditorClosed(EditorClosedEventArgs e )
        {
            if (EditorClosed != null)
            {
                EditorClosed(null, e);
            }
        }

        public static void RaiseProjectLoaded(ProjectEventArgs e)
        {
            if (ProjectLoaded != null)
            {
                ProjectLoaded(null, e);
            }
        }

        public static void RaiseProjectUnloaded(ProjectEventArgs e)
        {
            if (ProjectUnloaded != null)
            {
                ProjectUnloaded(null, e);
            }
        }        
    }
}
