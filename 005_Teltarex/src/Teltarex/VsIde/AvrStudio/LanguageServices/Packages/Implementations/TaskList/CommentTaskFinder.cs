/*
 * Turns comment tokens into Task List items. A CommentsFinder scans a file or a string and yields
 * comment tokens, and each comment's text, without its delimiters, is split into lines. Each line
 * is matched against a regex that skips leading whitespace and asterisks and takes the first word
 * as its prefix. A line becomes a task only when that prefix equals a configured token from
 * CommentTaskTokensManager, ignoring case; the task's position comes from the comment token and
 * its priority from the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LanguageServicesFactory;
using Microsoft.VisualStudio.Shell;
using Task = Microsoft.VisualStudio.Shell.TaskListItem;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.Packages.Implementations.TaskList
{
    public class CommentTaskFinder
    {
        private class PotentialTask
        {
            public int LineNumber { get; set; }
            public int ColumnNumber { get; set; }
            public Match Match { get; set; }
        }
        private static readonly Regex regex = new Regex(@"
            ^                               # Text should start with
            (\s|\*)*                        # followed by 0 or more whitespace or asterisk characters 
            (?<tasktext>                    # capture whatever follows as tasktext
                (?<prefix>                  # capture whatever follows as prefix
                    [\w\$_\(\)]+            # any alphanumeric character, $, _, ( or ) - this is the prefix
                )
                [^\r]*
            )                               # any character except CR or end of multiline comment block - this + prefix is the task text",
                       RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
        private CommentsFinder commentsExtractor;

        public CommentTaskFinder(CommentsFinder commentsExtractor)
        {
            this.commentsExtractor = commentsExtractor;
        }
        private string GetTaskPrefixFromMatch(Match match)
        {
            return match.Groups["prefix"].Value;
        }
        private Group GetTaskGroupFromMatch(Match match)
        {
            return match.Groups["tasktext"];
        }
        /// <summary>
        /// Reads the file from disk; CommentsFinder yields no comments when the file does not
        /// exist, so the result is then empty.
        /// </summary>
        public IEnumerable<Task> FindCommentTasks(string filePath)
        {
            return this.FindCommentTasks(commentsExtractor.ExtractCommentsFromFile(filePath), filePath);
        }

        /// <summary>
        /// Scans in-memory text instead of the file; filePath is used only as the task's Document.
        /// </summary>
        public IEnumerable<Task> FindCommentTasks(string filePath, string text)
        {
            return this.FindCommentTasks(commentsExtractor.ExtractCommentsFromText(text), filePath);
        }

        /// <summary>
        /// Runs lazily, driving the scanner only as the caller enumerates. Every enumeration shares
        /// the one CommentsFinder, so two overlapping enumerations would reset each other's scanner
        /// source and state.
        /// </summary>
        private IEnumerable<Task> FindCommentTasks(IEnumerable<LanguageTokenInfo> commentTokens, string filePath)
        {
            foreach(var tokenAndText in commentTokens
                .Select(commentToken => new { Token = commentToken, Text = this.commentsExtractor.ExtractText(commentToken) }))
            {

                // Block comments are split on any line ending (CRLF, LF or CR) so each line can hold its own
                // task.
                var lines = tokenAndText.Text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
                for (int lineNumberInComment = 0; lineNumberInComment < lines.Length; lineNumberInComment++)
                {
                    Match match = regex.Match(lines[lineNumberInComment]);
                    if (!this.IsCommentTask(match))
                    {
                        continue;
                    }
                    int lineNumber = tokenAndText.Token.StartLineNumber + lineNumberInComment;
                    int commentColumnOffset = lineNumberInComment == 0 ? 
                        tokenAndText.Token.StartColumnNumber + this.commentsExtractor.GetCommentPrefixLength(tokenAndText.Text)
                        : 0; //this is the first line of comment, take token's start column number and increment it with comment prefix length(//  or /* )
                    
                    yield return CreateNewTask(match, lineNumber, commentColumnOffset, filePath);
                }
            }
        }

        private Task CreateNewTask(Match match, int lineNumber, int tokenColumnNumber, string filePath)
        {
            var newTask = new Task();
            Group tasktextGroup = GetTaskGroupFromMatch(match);
            string taskPrefix = this.GetTaskPrefixFromMatch(match);
            newTask.Text = tasktextGroup.Value;
            newTask.Category = TaskCategory.Comments;
            newTask.Document = filePath;
            // Zero based coordinates are expected.
            newTask.Line = lineNumber - 1;
            newTask.Column = tokenColumnNumber + tasktextGroup.Index;
            // The priority lookup needs the prefix to name a configured token, which IsCommentTask
            // has just checked.
            newTask.Priority = CommentTaskTokensManager.Instance.GetPriorityForTaskToken(taskPrefix);
            return newTask;
        }

        private bool IsCommentTask(Match matchForToken)
        {
            // Both checks are needed: a line with no leading word fails the regex, and a line
            // whose first word is not configured is ordinary comment text.
            return matchForToken.Success 
                && this.DoesTaskTextStartWithAConfiguredCommentTaskToken(this.GetTaskPrefixFromMatch(matchForToken));
        }

        private bool DoesTaskTextStartWithAConfiguredCommentTaskToken(string commentPrefix)
        {
            // GetCommentTaskTokens returns a fresh copy, so this copies the token list once for
            // each candidate line.
            return CommentTaskTokensManager.Instance.GetCommentTaskTokens()
                .Any(commentTaskToken => string.Equals(commentTaskToken.Text, commentPrefix, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
