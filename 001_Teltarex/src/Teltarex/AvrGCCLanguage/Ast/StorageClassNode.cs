/*
 * Storage class word kept as a string; its Accept is empty, so visitors never reach this node.
 */
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class StorageClassNode : AvrGccAstNode
    {
        public StorageClassNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
        }

        public string Class { get; set; }

        public override void Accept(IAvrGccAstVisitor visitor)
        {
            
        }
    }
}
