/*
 * Sets the leading whitespace of a freshly inserted line when the source uses the Smart indent
 * style. SetIndentationForNextLine inspects the line above the caret line. If that line contains
 * '{', the new line gets that line's width plus IndentSize. If a dedent is requested, it gets the
 * width of the nearest still-open '{' line. Otherwise it copies the width of the line above, or of
 * the line where a block comment began. Widths are counted as leading tabs times TabSize plus
 * leading spaces. AllignWithCorrectIndentation then writes tabs or spaces and moves the caret.
 */
namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage.LineIndent
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.VisualStudio.TextManager.Interop;
    using System.Text.RegularExpressions;
    using Microsoft.VisualStudio.Package;

    public class LineIndenter : ILineIndenter
    {
        private readonly IAvrGccSource _source;
        private readonly IVsTextView _view;
        private readonly char _indentChar;
        private readonly int _indentSize;
        private readonly int _tabSize;
        private readonly bool _useTab;
        private readonly IndentingStyle _indentStyle;
        /// <summary>
        /// Matches only a '}' that is the last character, so trailing whitespace or text after the
        /// brace keeps the line from counting as a close.
        /// </summary>
        private readonly Regex _dedentRegExp = new Regex("}$");
        private readonly Regex _indentRegExp = new Regex("{");
        /// <summary>
        /// Braces are not in this set, so a line holding only '}' and whitespace counts as having
        /// no content.
        /// </summary>
        private readonly Regex _nonWhiteSpace = new Regex(@"[a-zA-Z0-9\~\`\!\@\#\$\%\^\&\*\(\)\+\-\=\[\]\:\;\'\,\<\.\>\/\?\\\|]");

        public LineIndenter(IAvrGccSource source, IVsTextView view)
        {
            this._source = source;
            this._view = view;
            this._indentSize = source.IndentSize;
            this._tabSize = source.TabSize;
            this._useTab = source.UseTabs;
            _indentStyle = source.IndentStyle;
            // The fill character is a tab whatever UseTabs says; GetIndentLevel counts this
            // character.
            _indentChar = '\t';
        }

        internal int GetOpenBraceLine(int lineNumber)
        {
            var stack = new Stack<int>();
            int lineNo = 0 ;
            int count = 0;

            for (int LineIter = 0; LineIter < lineNumber; LineIter++)
            {
                var line = _source.GetLine(LineIter);
                if (RequiresIndent(line))
                {

                    stack.Push(LineIter);
                    count++;

                }
                else if (RequiresDedent(line) && count> 0)
                {
                    stack.Pop();
                    count--;
                }
            }

            if (stack.Count > 0)
            {
                lineNo = stack.Pop();
            }
            return lineNo;
        }

        /// <summary>
        /// Builds indentLevel columns of whitespace: with tabs it uses indentLevel/TabSize tabs and
        /// the remainder as spaces, so level 10 with TabSize 4 gives two tabs and two spaces;
        /// otherwise indentLevel spaces.
        /// </summary>
        private void AllignWithCorrectIndentation(int indentLevel, int lineNumber, bool detent = false)
        {
            string indentation = string.Empty;
            if (_useTab)
            {
                int tabCount = indentLevel / _tabSize;
                int spaceCount = indentLevel % _tabSize;
                indentation = string.Empty.PadRight(tabCount, _indentChar);
                var spaceIndentation = string.Empty.PadRight(spaceCount, ' ');
                indentation += spaceIndentation;
                if (!detent)
                {
                    _source.SetText(lineNumber, 0,  indentation);
                }
                else
                {
                    // In the dedent case the source's DetentOneLevel receives the text instead of
                    // inserting it at column 0.
                    _source.DetentOneLevel(lineNumber, indentation);
                }
                // The caret column is the character count of tabs plus spaces, not the visual
                // width.
                _view.SetCaretPos(lineNumber, tabCount + spaceCount);
            }
            else
            {
                indentation = string.Empty.PadRight(indentLevel);
                if (!detent)
                {
                    _source.SetText(lineNumber, 0, indentation);
                }
                else
                {
                    _source.DetentOneLevel(lineNumber, indentation);
                }
                _view.SetCaretPos(lineNumber, indentLevel);
            }
        }

        /// <summary>
        /// Counts only the leading run of spaces and tabs in any mix, stopping at the first other
        /// character.
        /// </summary>
        private void GetTabAndSpaceCount(string line, out int spaceCount, out int tabCount)
        {
            var spaces = 0;
            var tabs = 0;
            string lineText = line;
            foreach (var c in lineText)
            {
                if (c == ' ')
                {
                    spaces++;
                }
                else if (c == '\t')
                {
                    tabs++;
                }
                else
                {
                    break;
                }
            }
            spaceCount = spaces;
            tabCount = tabs;
        }

        private int GetIndentLevel( string line )
        {
            return line.Count(c => c == _indentChar);
        }

        private bool RequiresIndent( string line )
        {
            return _indentRegExp.Match(line).Success;
        }

        private bool DedentLine( string line )
        {
            return !_nonWhiteSpace.Match(line).Success;
        }

        private bool RequiresDedent( string line)
        {
            return _dedentRegExp.Match(line).Success;
        }

        private string GetStartComment( string startComment, int startLineNo )
        {
            var lineNo = startLineNo;
            while (!startComment.Contains("/*"))
            {
                lineNo--;
                if (lineNo < 0)
                {
                    return string.Empty;
                }
                startComment = _source.GetLine(lineNo);
            }
            return startComment;
        }

        public void SetIndentationForNextLine(int lineNumber, int col, bool dedent, bool indent)
        {
            if (_indentStyle != IndentingStyle.Smart)
                return;

            int indentCount = 0;
            // Try to find a line above the current line that has content
            int countupwards = lineNumber - 1;
            int newlines = 0;

            int whitespaces = 0;
            int indentNumber = 0;
            if (countupwards > -1)
            {
                var currentLine = _source.GetLine(countupwards);
                // Example: line above '\t{' with TabSize 4 and IndentSize 4 gives 4 + 4 = 8
                // columns, unless the new line already reads just '}', which keeps the brace's 4.
                if (RequiresIndent(currentLine) && !dedent && !indent)
                {
                    if (currentLine != string.Empty)
                    {
                        GetTabAndSpaceCount(currentLine, out whitespaces, out newlines);
                        indentNumber = (newlines*_tabSize) + whitespaces;

                        // this is a special case to correctly indent whne the line has just '}' . Caution: might break something else
                        if (_source.GetLine(lineNumber).Trim() == "}")
                        {
                            indentCount = indentNumber;
                        }
                        else
                        {
                            indentCount = indentNumber + _indentSize;
                        }
                        
                        AllignWithCorrectIndentation(indentCount , lineNumber, false);
                        return;
                    }
                   
                }
                else if (dedent && !indent)
                {
                    var currentLineText = _source.GetLine(lineNumber);
                    // Dedent applies only when the caret line has no '{' and no content
                    // characters; the brace scan stops before the caret line.
                    if (!currentLineText.Contains("{") && DedentLine(currentLineText))
                    {
                        var openBraceLineNo = GetOpenBraceLine(lineNumber);
                        var openBraceLine = _source.GetLine(openBraceLineNo);
                        GetTabAndSpaceCount(openBraceLine, out whitespaces, out newlines);
                        indentNumber = (newlines * _tabSize) + whitespaces;

                        AllignWithCorrectIndentation(indentNumber, lineNumber, true);
                        return;
                    }

                }
                else if (currentLine != string.Empty && !indent && !dedent)
                {
                    // When the line above closes a block comment, its opening line supplies the
                    // width; if no opener is found the new line is left alone.
                    if (currentLine.Contains("*/"))
                    {
                        // a comment then find the line that has the start of the comment and use that indentation level.
                        currentLine = GetStartComment(currentLine, countupwards);
                    }

                    if (!string.IsNullOrEmpty(currentLine))
                    {
                        // Plain case: the new line inherits the exact width of the line above.
                        GetTabAndSpaceCount(currentLine, out whitespaces, out newlines);
                        indentNumber = (newlines * _tabSize) + whitespaces;
                        AllignWithCorrectIndentation(indentNumber, lineNumber, false);
                    }
                }
            }
        }
    }
}
