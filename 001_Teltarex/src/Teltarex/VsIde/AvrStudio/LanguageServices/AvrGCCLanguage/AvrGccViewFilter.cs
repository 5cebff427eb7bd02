using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using Teltarex.AVRStudio.Internal.SystemStates;
using Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage.LineIndent;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// View filter for C/C++ buffers that turns typed braces into smart-indent passes, wires Tab,
    /// Insert Snippet and Surround With to the expansion provider, and trims data tips to
    /// identifier tokens.
    /// </summary>
    internal class AvrGccViewFilter : Microsoft.VisualStudio.Package.ViewFilter
    {
        /// <summary>
        /// m_dedent and m_indent are set only for the duration of one HandleSmartIndent call, so
        /// they must be cleared right after it or later indents would inherit the flag.
        /// </summary>
        bool m_dedent = false;
        bool m_indent = false;
        /// <summary>
        /// Snippet-type filters passed to the expansion browser: insert shows "Expansion" snippets,
        /// surround shows "SurroundsWith" snippets.
        /// </summary>
        private readonly string[] _insertCodeSnippetFilter = { "Expansion" };
        private readonly string[] _surroundCodeSnippetFilter = { "SurroundsWith" };

        public AvrGccViewFilter(CodeWindowManager mgr, IVsTextView view)
            : base(mgr, view)
        {
        }

        protected override int QueryCommandStatus(ref Guid guidCmdGroup, uint nCmdId)
        {
            int result = base.QueryCommandStatus(ref guidCmdGroup, nCmdId);

            // Tab and the two snippet commands are forced enabled so the filter receives them even
            // when the base reports them unsupported.
            if (guidCmdGroup == VSConstants.VSStd2K)
            {
                switch ((VSConstants.VSStd2KCmdID)nCmdId)
                {
                    case VSConstants.VSStd2KCmdID.TAB:
                    case VSConstants.VSStd2KCmdID.INSERTSNIPPET:
                    case VSConstants.VSStd2KCmdID.SURROUNDWITH:
                        result = (int) (OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
                        break;
                }
            }

            if (guidCmdGroup == typeof(VSConstants.VSStd97CmdID).GUID)
            {
                // Go To Definition, Declaration and Reference are reported supported but
                // invisible, hiding them from menus for this language.
                if ((VSConstants.VSStd97CmdID)nCmdId == VSConstants.VSStd97CmdID.GotoDefn
                    || (VSConstants.VSStd97CmdID)nCmdId == VSConstants.VSStd97CmdID.GotoDecl
                    || (VSConstants.VSStd97CmdID)nCmdId == VSConstants.VSStd97CmdID.GotoRef)
                    result = (int) (OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE);
            }

            return result;
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", MessageId = "pExpansion", Justification = "Expansion Helper")]
        [SuppressMessage("Microsoft.Usage", "CA2030:Use ThreadStaticAttribute on threadstatic fields", Justification = "Legacy")]
        public override bool HandlePreExec(ref Guid guidCmdGroup, uint nCmdId, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (guidCmdGroup == VSConstants.VSStd2K)
            {
                switch ((VSConstants.VSStd2KCmdID)nCmdId)
                {
                    // Return takes no special action here and falls through to the base handler.
                    case VSConstants.VSStd2KCmdID.RETURN:
                        break;
                    case VSConstants.VSStd2KCmdID.TAB:
                        // Returning true consumes the Tab; returning false lets the base insert an
                        // ordinary tab.
                        return HandleTabKey();
                    case VSConstants.VSStd2KCmdID.INSERTSNIPPET:
                        DisplayExpansionBrowser("Insert GCC Snippet", true);
                        return true;
                    case VSConstants.VSStd2KCmdID.SURROUNDWITH:
                        DisplayExpansionBrowser("Surround with GCC Snippet", false);
                        return true;
                    case VSConstants.VSStd2KCmdID.TYPECHAR:

                        // For TYPECHAR the variant in pvaIn holds the typed character as a 16-bit
                        // value.
                        char ch = (char)(ushort)Marshal.GetObjectForNativeVariant(pvaIn);
                        IAvrGccSource src = this.Source as IAvrGccSource;

                        //Handle special indenting logic - when user typed  '{' or '}'
                        if (ch == '{')
                        {
                            src = this.Source as IAvrGccSource;
                            if (src != null && src.IndentStyle == IndentingStyle.Smart) 
                            {
                                // The flag must be true during HandleSmartIndent, which passes it
                                // to HandleSmartIndentAction; it is reset right after.
                                m_indent = true;
                                //Force re-indenting because we just typed in '{'
                                HandleSmartIndent();
                                m_indent = false;
                            }
                        }
                        else if (ch == '}' && src != null && src.IndentStyle == IndentingStyle.Smart)
                        {
                            m_dedent = true;
                            //Force re-indenting because we just typed in '}'
                            HandleSmartIndent();
                            m_dedent = false;
                        }
                        break;
                }
            }

            // Every command, including handled braces, still reaches the base so the character
            // itself gets inserted.
            return base.HandlePreExec(ref guidCmdGroup, nCmdId, nCmdexecopt, pvaIn, pvaOut);
        }

        public override int GetFullDataTipText(string textValue, TextSpan ts, out string fullTipText)
        {

            // The flag is raised only around the base call so target-state code can tell this
            // evaluation came from a data tip.
            TargetManagerStates.MbIntoolTipEvaulation = true;
            int iReturn = base.GetFullDataTipText(textValue, ts, out fullTipText);
            TargetManagerStates.MbIntoolTipEvaulation = false;
            return iReturn;
        }

        /// <summary>
        /// Determines the range of characters that qualify for a 
        /// data tip. Calls the language service.
        /// </summary>
        /// <param name="aspan">On input, a span containing the 
        /// current mouse position. If its iStart and iEnd members 
        /// are equal, there is no selection. The method must 
        /// determine the text range that may be used to display 
        /// a data tip and update the aspan parameter with those 
        /// start and end values. If there is an existing selection 
        /// it will be the responsibility of the method to 
        /// determine if the position is within the selected text.</param>
        /// <param name="textValue">The text to display</param>
        /// <returns>HRESULT. If successful, returns S_OK; otherwise, 
        /// returns an error code.
        /// </returns>
        public override int GetDataTipText(TextSpan[] aspan, out string textValue)
        {
            // An empty span is widened to one character so there is a position to look up a token
            // at.
            if (aspan[0].iEndIndex == aspan[0].iStartIndex)
            {
                aspan[0].iEndIndex = aspan[0].iStartIndex + 1;
            }

            if (Source != null)
            {
                //Get the token from the end position
                TokenInfo info = Source.GetTokenInfo(aspan[0].iEndLine, aspan[0].iEndIndex);
                
                // Check this is a token we actually can interact with, return if not.
                if (info.Type != TokenType.Identifier)
                {
                    textValue = null;
                    // Non-identifier tokens get no tip text, and the tip is shown only when no
                    // marker is present.
                    return (int)TipSuccesses.TIP_S_ONLYIFNOMARKER;
                }
                
                //Redefine the endIndex to be within the token
                aspan[0].iStartIndex = info.StartIndex;
                // TokenInfo.EndIndex is inclusive, so one is added for an exclusive span end; a
                // token at columns 4..7 gives the span 4..8.
                aspan[0].iEndIndex = info.EndIndex + 1;

            }

            return base.GetDataTipText(aspan, out textValue);
        }

        public override bool HandleSmartIndent()
        {
            // Cast fails if Source is not an IAvrGccSource; the indent/dedent flags set by
            // HandlePreExec choose the action.
            HandleSmartIndentAction hsia = new HandleSmartIndentAction((IAvrGccSource)Source, TextView);
            return hsia.Execute(m_dedent, m_indent);
        }

        private bool HandleTabKey()
        {
            ExpansionProvider expansionProvider = GetExpansionProvider();

            // At the time of this KB article, the Return key will never get to this method and therefore
            // will never finalize expansion fields and goto $end$.
            // http://msdn.microsoft.com/en-us/library/microsoft.visualstudio.package.expansionsession.gotonextexpansionfield.aspx
            if (expansionProvider != null && expansionProvider.ExpansionSession != null)
            {
                // Go to next expansion - select default value.
                expansionProvider.ExpansionSession.GoToNextExpansionField(1);
                return true;
            } 

            // In template editing mode the Tab belongs to the session, so the base handles it.
            if (expansionProvider == null || expansionProvider.InTemplateEditingMode)
            {
                return false;
            }

            int line;
            int caretPositionInLine;
            int hr = TextView.GetCaretPos(out line, out caretPositionInLine);
            TokenInfo tokenInfo = Source.GetTokenInfo(line, caretPositionInLine);

            // If we're not in a token, or the caret isn't at the end of the token, we can't have an expansion
            if (tokenInfo.StartIndex == tokenInfo.EndIndex || caretPositionInLine <= tokenInfo.EndIndex)
            {
                return false;
            }

            // Get the token text and expand a short cutted name.
            tokenInfo.EndIndex += 1;

            if (hr != VSConstants.S_OK)
            {
                return false;
            }

            string text = Source.GetText(line, tokenInfo.StartIndex, line, tokenInfo.EndIndex);
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            string title;
            string path;

            TextSpan span = new TextSpan();
            span.iStartLine = line;
            span.iStartIndex = tokenInfo.StartIndex;
            span.iEndLine = line;
            span.iEndIndex = tokenInfo.EndIndex;

            // The shortcut text is looked up among snippets; only an exact match inserts,
            // replacing the typed word in span.
            hr = expansionProvider.FindExpansionByShortcut(TextView, text, span, true, out title, out path);
            if (hr != VSConstants.S_OK)
            {
                return false;
            }

            return expansionProvider.InsertNamedExpansion(TextView, title, path, span, false);
        }

        private void DisplayExpansionBrowser(string textPrompt, bool snippetExpansion)
        {
            ExpansionProvider pExpansion = GetExpansionProvider();
            if (TextView != null && pExpansion != null)
            {
                string[] fieldValues = snippetExpansion ? _insertCodeSnippetFilter : _surroundCodeSnippetFilter;
                pExpansion.DisplayExpansionBrowser(TextView, textPrompt, fieldValues, false, null, false);
            }
        }
    }
}
