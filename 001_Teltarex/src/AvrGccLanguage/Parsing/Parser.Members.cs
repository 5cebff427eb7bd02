/*
 * Extends the generated parser with a list of parameter declaration nodes and readable names for
 * terminals.
 */
using System.Collections.Generic;
using Teltarex.AvrGCCLanguage;
using Teltarex.AvrGCCLanguage.Ast;
using Babel.ParserGenerator;


namespace AvrGccLanguage.Parsing
{
    /// <summary>
    /// An instance of a parser for AVR gcc
    /// </summary>
    public partial class Parser : ShiftReduceParser<CodeFragment, Lexing.ExtendedLexLocation>
    {

        internal List<ParameterDeclarationNode> ParameterDeclarationNodes = new List<ParameterDeclarationNode>();

        protected override string TerminalToString(int terminal)
        {
            // An enum's ToString gives the number when the value has no name. For example, 59 is
            // not a named token, so it is shown as ';'.
            if (((Tokens)terminal).ToString() != terminal.ToString())
                return ((Tokens)terminal).ToString();
            return CharToString((char)terminal);
        }
    }

}
