/*
 * Groups a declaration's specifiers (storage class, qualifiers, function specifier, type
 * specifiers) and rebuilds their text in that fixed order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AvrGccLanguage.Lexing;

namespace Teltarex.AvrGCCLanguage.Ast
{
    public class DeclarationSpecifierNode : AvrGccAstNode
    {
        public DeclarationSpecifierNode(ExtendedLexLocation start, ExtendedLexLocation end) : base(start, end)
        {
            this.TypeQualifiers = new List<TypeQualifierNode>();
            this.TypeSpecifiers = new List<TypeSpecifierNode>();
        }

        public StorageClassNode StorageClass { get; set; }

        public List<TypeQualifierNode> TypeQualifiers { get; private set; }

        public FunctionSpecifierNode FunctionSpecifier { get; set; }

        public List<TypeSpecifierNode> TypeSpecifiers { get; private set; }

        /// <summary>
        /// Body is empty, so the visitor never sees this node or anything in its lists.
        /// </summary>
        public override void Accept(IAvrGccAstVisitor visitor)
        {

        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            string typeQualifiers = string.Join(" ", TypeQualifiers.Select(tq => tq.Qualifier));

            // Each optional part adds its word plus a trailing space only when present, e.g.
            // static, const and unsigned int give "static const unsigned int"; with nothing set
            // the result is an empty string.
            sb.Append(StorageClass == null ? "" : StorageClass.Class + " ");
            sb.Append(string.IsNullOrEmpty(typeQualifiers) ? "" : typeQualifiers + " ");
            sb.Append(FunctionSpecifier == null ? "" : FunctionSpecifier.Specifier + " ");
            string typeSpecifiers = string.Join(" ", TypeSpecifiers.Select(typeSpecifier => typeSpecifier.ToString()));
            sb.Append(typeSpecifiers);

            return sb.ToString();
        }
    }
}
