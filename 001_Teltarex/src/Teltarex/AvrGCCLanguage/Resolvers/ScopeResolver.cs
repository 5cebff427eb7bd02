using LanguageServicesFactory;

namespace Teltarex.AvrGCCLanguage.Resolvers
{
    /// <summary>
    /// Finds the innermost scope of a scope tree that holds a position.
    /// </summary>
    public class ScopeResolver
    {
        private readonly Scope rootScope;

        public ScopeResolver(Scope rootScope)
        {
            this.rootScope = rootScope;
        }

        /// <summary>
        /// The innermost scope that holds the position; the root scope when no inner one does.
        /// </summary>
        public Scope GetClosestScope(string filePath, int line, int col)
        {
            Scope scope = rootScope;
            bool found = true;
            while (found)
            {
                found = false;
                foreach (Scope inner in scope.InnerScopes)
                {
                    if (inner.Contains(filePath, line, col))
                    {
                        scope = inner;
                        found = true;
                        break;
                    }
                }
            }
            return scope;
        }
    }
}
