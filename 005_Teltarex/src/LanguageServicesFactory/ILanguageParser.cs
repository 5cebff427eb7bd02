/*
 * Turns source text into the root of a syntax tree.
 */
namespace LanguageServicesFactory
{
    public interface ILanguageParser
    {
        AstNode Parse(string text);
    }
}
