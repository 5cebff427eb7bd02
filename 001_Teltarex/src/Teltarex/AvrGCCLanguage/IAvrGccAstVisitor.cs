/*
 * Declares visitor callbacks for three node kinds: translation units, function definitions and
 * declarations, with one Visit overload for each kind.
 */
using Teltarex.AvrGCCLanguage.Ast;
using Teltarex.AvrGCCLanguage.Symbols;
using Teltarex.AvrGCCLanguage.Utilities;
using Teltarex.AvrGCCLanguage.Ast.Statements;
using Teltarex.AvrGCCLanguage.Ast.Expressions;

namespace Teltarex.AvrGCCLanguage {
    public interface IAvrGccAstVisitor {
        void Visit(TranslationUnitNode node);
        void Visit(FunctionDefinitionNode node);
        void Visit(DeclarationNode node);
    }
}
