/*
 * Checks that the comment task finder turns comments starting with a configured task token into
 * tasks that carry text, priority, line, column and document. A regex-based scanner hands comments
 * to CommentsFinder, and a task list registered in a ServiceContainer supplies the tokens. The
 * global service provider must be set and the tokens manager initialized from that container
 * before the finder runs. Dispose clears the global provider again so other tests in the same
 * collection never see this container.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LanguageServicesFactory;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.LanguageServices.Packages;
using Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList;
using Xunit;

namespace Tests.Shell
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which matters here because
    /// ATServiceProvider holds the provider in static state.
    /// </summary>
    [Collection("ATServiceProvider")]
    public class CommentTaskFinderTests : IDisposable
    {
        // A C scanner that knows only comments, as a language's scanner reports them.
        private class CommentScanner : ILanguageScanner
        {
            private MatchCollection comments;
            private string text;

            public void SetSource(string contents, int offset)
            {
                text = contents;
                comments = Regex.Matches(contents, @"//[^\r\n]*|/\*.*?\*/", RegexOptions.Singleline);
            }

            public void SetSource(Stream stream)
            {
                SetSource(new StreamReader(stream).ReadToEnd(), 0);
            }

            public int GetCommentPrefixLength(string comment)
            {
                return 2;
            }

            /// <summary>
            /// The state value is the index of the next match, so each call reports one comment and
            /// advances it; once every match has been reported, the method returns false.
            /// </summary>
            public bool ScanTokenAndProvideInfoAboutIt(LanguageTokenInfo info, ref int state)
            {
                if (state >= comments.Count)
                {
                    return false;
                }
                var comment = comments[state++];
                var before = text.Substring(0, comment.Index);
                info.TokenData = new TokenInfo { Type = comment.Value.StartsWith("//") ? TokenType.LineComment : TokenType.Comment };
                info.Text = comment.Value;
                info.StartLineNumber = before.Split('\n').Length;
                info.StartColumnNumber = comment.Index - (before.LastIndexOf('\n') + 1);
                return true;
            }
        }

        // The task list's configured tokens: TODO normal, HACK high.
        private class TaskList : SVsTaskList, IVsCommentTaskInfo, IVsEnumCommentTaskTokens
        {
            private class Token : IVsCommentTaskToken
            {
                public string Name;
                public VSTASKPRIORITY Level;
                public int Text(out string pbstrText) { pbstrText = Name; return VSConstants.S_OK; }
                public int Priority(VSTASKPRIORITY[] ptpPriority) { ptpPriority[0] = Level; return VSConstants.S_OK; }
                public int UserCanDelete(out int pfUserCanDelete) { pfUserCanDelete = 1; return VSConstants.S_OK; }
            }

            private readonly Token[] tokens = { new Token { Name = "TODO", Level = VSTASKPRIORITY.TP_NORMAL }, new Token { Name = "HACK", Level = VSTASKPRIORITY.TP_HIGH } };
            private int next;

            public int TokenCount(out int pCount) { pCount = tokens.Length; return VSConstants.S_OK; }
            public int DefaultToken(out IVsCommentTaskToken ppToken) { ppToken = tokens[0]; return VSConstants.S_OK; }
            /// <summary>
            /// Resetting the cursor here means every enumeration starts from the first token; the
            /// enumerator is this object, so all enumerations share one cursor.
            /// </summary>
            public int EnumTokens(out IVsEnumCommentTaskTokens ppEnum) { next = 0; ppEnum = this; return VSConstants.S_OK; }
            public int Next(uint celt, IVsCommentTaskToken[] rgelt, out uint pceltFetched)
            {
                pceltFetched = 0;
                // Copies at most celt tokens and reports the count through pceltFetched. When the
                // tokens are used up it returns 0 fetched, still with S_OK.
                while (pceltFetched < celt && next < tokens.Length)
                {
                    rgelt[pceltFetched++] = tokens[next++];
                }
                return VSConstants.S_OK;
            }
            public int Skip(uint celt) { return VSConstants.S_OK; }
            public int Reset() { next = 0; return VSConstants.S_OK; }
            /// <summary>
            /// The clone is the same instance, so it shares the cursor with the original.
            /// </summary>
            public int Clone(out IVsEnumCommentTaskTokens ppenum) { ppenum = this; return VSConstants.S_OK; }
        }

        public void Dispose()
        {
            ATServiceProvider.SetServiceProvider(null);
        }

        [Fact]
        public void TodoAndHackCommentsBecomeTasksWithTheirPriorities()
        {
            var services = new ServiceContainer();
            services.AddService(typeof(SVsTaskList), new TaskList());
            ATServiceProvider.SetServiceProvider(services);
            // Initialize reads the tokens through the provider, so the task list must already be
            // registered and the global provider set.
            CommentTaskTokensManager.Instance.Initialize(new AvrTaskProvider(services));
            var nl = Environment.NewLine;
            // Environment.NewLine is used so the source has the platform's line endings.
            var source = "int main(void)" + nl + "{" + nl + "  // TODO: read the ADC" + nl + "  /* nothing to do here" + nl + "     HACK clock at 8 MHz */" + nl + "  // Todo later" + nl + "}";

            var tasks = new CommentTaskFinder(new CommentsFinder(new CommentScanner())).FindCommentTasks("main.c", source).ToList();

            Assert.Equal(new[] { "TODO: read the ADC", "HACK clock at 8 MHz ", "Todo later" }, tasks.Select(t => t.Text));
            // Compared as int values so the two priority enums can be set side by side.
            Assert.Equal(new[] { TaskPriority.Normal, TaskPriority.High, TaskPriority.Normal }.Select(p => (int)p), tasks.Select(t => (int)t.Priority));
            Assert.Equal(new[] { 2, 4, 5 }, tasks.Select(t => t.Line));
            Assert.Equal(new[] { 5, 5, 5 }, tasks.Select(t => t.Column));
            Assert.All(tasks, t => Assert.Equal("main.c", t.Document));
        }
    }
}
