/*
 * Declarator link for a function's parameter list, printed in parentheses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class FunctionDeclaratorNode : DeclaratorNode
    {
        public FunctionDeclaratorNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            Parameters = new List<ParameterDeclarationNode>();
        }

        public List<ParameterDeclarationNode> Parameters { get; private set; }

        protected override String GetString()
        {
            // Each parameter prints declarators before specifiers, so parameters a of int and b of
            // char give "(a int, b char)"; no parameters give "()".
            String parameterList = String.Join(", ", Parameters.Select(p => p.ToString()));
            return String.Format("({0})", parameterList);
        }
    }
}
