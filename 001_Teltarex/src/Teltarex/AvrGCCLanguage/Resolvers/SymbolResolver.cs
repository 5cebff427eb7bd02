/*
 * Looks up symbols over nested scopes. GetSymbolAt asks the scope resolver for the scope closest
 * to a position and queries that scope's table; the static helpers walk from a scope out through
 * OuterScope until it is null. The static helpers are lazy iterators, so no scope is read until
 * the result is enumerated, and a null starting scope yields nothing.
 */
using System.Collections.Generic;
using Teltarex.AvrGCCLanguage.Ast;

namespace Teltarex.AvrGCCLanguage.Resolvers
{
    public class SymbolResolver
    {
        private readonly ScopeResolver scopeResolver;

        public SymbolResolver(ScopeResolver scopeResolver)
        {
            this.scopeResolver = scopeResolver;
        }

        public LanguageServicesFactory.Symbol GetSymbolAt(string filePath, int line, int col)
        {
            LanguageServicesFactory.Scope scope = this.scopeResolver.GetClosestScope(filePath, line, col);
            return scope.SymbolTable.GetSymbolAt(filePath, line, col);
        }

        /// <summary>
        /// Yields one group of type-declaration symbols per scope, starting scope first, so a
        /// caller can stop at the first non-empty group.
        /// </summary>
        public static IEnumerable<IEnumerable<LanguageServicesFactory.Symbol>> GetTypeDeclSymbolsScopeByScope(LanguageServicesFactory.Scope scope, string name)
        {
            LanguageServicesFactory.Scope currentScope = scope;
            while (currentScope != null)
            {
                yield return currentScope.SymbolTable.GetTypeDeclSymbols(name);
                currentScope = currentScope.OuterScope;
            }
        }

        /// <summary>
        /// Same walk, yielding the table's symbols under name for each scope as a separate group.
        /// </summary>
        public static IEnumerable<IEnumerable<LanguageServicesFactory.Symbol>> GetSymbolsScopeByScope(LanguageServicesFactory.Scope scope, string name)
        {
            LanguageServicesFactory.Scope currentScope = scope;
            while (currentScope != null)
            {
                yield return currentScope.SymbolTable[name];
                currentScope = currentScope.OuterScope;
            }
        }

        /// <summary>
        /// Flattens the per-scope results into one sequence, inner scopes' symbols before outer
        /// ones; matches found in several scopes are all kept.
        /// </summary>
        public static IEnumerable<LanguageServicesFactory.Symbol> GetSymbolsIn(LanguageServicesFactory.Scope scope, string name)
        {
            LanguageServicesFactory.Scope currentScope = scope;
            while (currentScope != null)
            {
                foreach (var symbol in currentScope.SymbolTable[name])
                {
                    yield return symbol;
                }

                currentScope = currentScope.OuterScope;
            }
        }

        /// <summary>
        /// Yields every symbol of every scope, from the starting scope outward.
        /// </summary>
        public static IEnumerable<LanguageServicesFactory.Symbol> GetAllSymbolsIn(LanguageServicesFactory.Scope scope)
        {
            LanguageServicesFactory.Scope currentScope = scope;
            while (currentScope != null)
            {
                foreach (var symbol in currentScope.SymbolTable.GetAllSymbols())
                {
                    yield return symbol;
                }

                currentScope = currentScope.OuterScope;
            }
        }
    }
}
