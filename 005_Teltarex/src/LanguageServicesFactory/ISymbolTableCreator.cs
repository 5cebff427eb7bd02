/*
 * Builds a symbol table from a syntax tree's root node.
 */
namespace LanguageServicesFactory
{
    public interface ISymbolTableCreator
    {
        SymbolTable Create(AstNode root);
    }
}
