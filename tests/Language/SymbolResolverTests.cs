/*
 * Checks that symbol lookup prefers the innermost scope. A file scope holds a global x, and a
 * block scope inside it holds a local x with the same name. The resolver is asked for the symbol
 * at each declaration's position and at a position with no name. The scope query for x must list
 * the local before the global.
 */
using System.Linq;
using LanguageServicesFactory;
using Teltarex.AvrGCCLanguage.Resolvers;
using Xunit;

namespace Tests.GccLanguage
{
    public class SymbolResolverTests
    {
        [Fact]
        public void InnerScopeSymbolIsFoundFirstAndPositionsResolveInTheirOwnScope()
        {
            // int x;  void f() { int x; ... }  in main.c
            var file = new Scope { Start = new LocationInfo(1, 0, 1, 0) { FileName = "main.c" } };
            // The block runs from 2,9 to 5,0, so position 3,8 falls inside it and 1,4 outside.
            var block = new Scope { Start = new LocationInfo(2, 9, 2, 9) { FileName = "main.c" }, End = new LocationInfo(5, 0, 5, 0), OuterScope = file };
            file.InnerScopes.Add(block);
            var global = new Variable("x", 1, 4);
            var local = new Variable("x", 3, 8);
            file.SymbolTable.AddSymbol(global);
            block.SymbolTable.AddSymbol(local);

            var resolver = new SymbolResolver(new ScopeResolver(file));

            Assert.Same(local, resolver.GetSymbolAt("main.c", 3, 8));
            Assert.Same(global, resolver.GetSymbolAt("main.c", 1, 4));
            // Position 3,2 is inside the block but on no symbol's name, so the test expects
            // nothing to resolve.
            Assert.Null(resolver.GetSymbolAt("main.c", 3, 2));
            Assert.Equal(new Symbol[] { local, global }, SymbolResolver.GetSymbolsIn(block, "x").ToArray());
        }

        private class Variable : Symbol
        {
            public Variable(string name, int line, int col)
            {
                Name = name;
                NameLocation = new LocationInfo(line, col, line, col) { FileName = "main.c" };
            }
        }
    }
}
