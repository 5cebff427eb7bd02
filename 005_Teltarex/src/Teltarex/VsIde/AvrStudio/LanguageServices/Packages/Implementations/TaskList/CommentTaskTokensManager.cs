/*
 * Process-wide cache of the Task List comment tokens, each with its text and priority, read from
 * the shell's IVsCommentTaskInfo service. Initialize must run before any lookup: it fetches the
 * service, loads the tokens, and reloads them whenever the task provider reports a token change.
 * Every reload raises CommentTaskTokensChanged so that listeners can rebuild their tasks. Lookups
 * compare token text ignoring case.
 */
namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList
{
    using System;
    using System.Collections.Generic;
    using global::ObvaFen.Services;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.Text.Editor;
    using Microsoft.VisualStudio.TextManager.Interop;

    internal class CommentTaskTokensManager
    {
        private static CommentTaskTokensManager instance = new CommentTaskTokensManager();
        /// <summary>
        /// Replaced in full by RefreshTokens; readers get copies through GetCommentTaskTokens.
        /// </summary>
        private List<TaskTextAndPriority> commentTaskTokens = new List<TaskTextAndPriority>();
        private IVsCommentTaskInfo commentTaskInfo;

        private CommentTaskTokensManager()
        {
        }

        public static CommentTaskTokensManager Instance
        {
            get
            {
                return instance;
            }
        }

        public event EventHandler<EventArgs> CommentTaskTokensChanged;

        public void Initialize(AvrTaskProvider taskProvider)
        {
            commentTaskInfo = ATServiceProvider.GetService<SVsTaskList, IVsCommentTaskInfo>();

            RefreshTokens();

            // At startup, Initialize runs before CommentConfigurationListener subscribes, so the
            // first load above triggers no rebuild; only later provider notifications do.
            taskProvider.CommentTaskTokensChanged += (object args, EventArgs sender) =>
                {
                    RefreshTokens();
                };
        }

        public void RefreshTokens()
        {
            // Clear and AddRange work on the same list, so the old set is fully replaced. If the
            // token enumeration throws partway, the list keeps the tokens read so far and no
            // change event is raised.
            this.commentTaskTokens.Clear();
            var tokens = GetConfiguredCommentTaskTokens();
            this.commentTaskTokens.AddRange(tokens);
            this.RaiseCommentTaskTokensChanged();
        }

        public TaskPriority GetPriorityForTaskToken(string token)
        {
            return (TaskPriority)commentTaskTokens.Find(textAndPriority => textAndPriority.Text.Equals(token, StringComparison.CurrentCultureIgnoreCase)).Priority;
        }

        /// <remarks> For Unit testing.</remarks>
        internal void AddToken(string token)
        {
            this.commentTaskTokens.Add(new TaskTextAndPriority() { Text = token, Priority = VSTASKPRIORITY.TP_NORMAL});
        }

        public IEnumerable<TaskTextAndPriority> GetCommentTaskTokens()
        {
            // Returns a copy, so callers can enumerate it while RefreshTokens rewrites the list.
            return new List<TaskTextAndPriority>(commentTaskTokens);
        }

        private IEnumerable<TaskTextAndPriority> GetConfiguredCommentTaskTokens()
        {
            IVsEnumCommentTaskTokens taskTokenEnumerator;
            var result = this.commentTaskInfo.EnumTokens(out taskTokenEnumerator);
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(result);
            // Tokens are requested in batches of ten. Example: with 23 configured tokens, Next
            // returns 10, then 10, then 3, and the loop stops after the short batch. With exactly
            // 10, one further call returns 0 and ends the loop.
            const uint expectedTaskCount = 10;
            IVsCommentTaskToken[] taskTokens = new IVsCommentTaskToken[expectedTaskCount];
            uint actualTaskCount = 0;
            do
            {
                result = taskTokenEnumerator.Next(expectedTaskCount, taskTokens, out actualTaskCount);
                ErrorHandler.ThrowOnFailure(result);
                for (int i = 0; i < actualTaskCount; i++)
                {
                    string text;
                    result = taskTokens[i].Text(out text);
                    ErrorHandler.ThrowOnFailure(result);
                    // Priority fills a one-element array instead of an out parameter, so the value
                    // is read from index 0.
                    VSTASKPRIORITY[] priority = new VSTASKPRIORITY[1];
                    result = taskTokens[i].Priority(priority);
                    ErrorHandler.ThrowOnFailure(result);
                    yield return new TaskTextAndPriority() { Text = text, Priority = priority[0] };
                }
                // since VS returns maximum 10 tasks at a time, 
                // more tasks are returned until actualTaskCount is less than maximum count requested.
            } while (actualTaskCount >= expectedTaskCount);
        }

        private void RaiseCommentTaskTokensChanged()
        {
            if (this.CommentTaskTokensChanged != null)
            {
                this.CommentTaskTokensChanged(this, new EventArgs());
            }
        }
    }
}
