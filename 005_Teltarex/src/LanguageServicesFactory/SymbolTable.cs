/*
 * Stores a scope's symbols in per-name lists and answers lookups by name, by kind or by source
 * position.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanguageServicesFactory
{
    public class SymbolTable
    {
        Dictionary<string, List<Symbol>> symbolMap = new Dictionary<string, List<Symbol>>();

        /// <summary>
        /// Stamps the symbol with this table's scope, then puts it at the front of its name's list,
        /// so lookups return the newest first. Adding the same symbol twice stores it twice.
        /// </summary>
        public void AddSymbol( Symbol symbol)
        {
            symbol.Scope = this.Scope;

            List<Symbol> symbolList;
            if( symbolMap.TryGetValue(symbol.Name, out symbolList))
            {
                symbolList.Insert(0, symbol);
                return;
            }

            symbolMap[symbol.Name] = new List<Symbol>() { symbol };
        }

        public Scope Scope { get; internal set; }
        
        /// <summary>
        /// Returns the stored list itself when the name exists and an empty sequence otherwise,
        /// never null.
        /// </summary>
        public IEnumerable<Symbol> this[string name]
        {
            get {
                List<Symbol> symbols;
                if( symbolMap.TryGetValue(name, out symbols))
                {
                    return symbols;
                }
                else
                {
                    return Enumerable.Empty<Symbol>();
                }
            }
        }

        public IEnumerable<Symbol> GetAllSymbols()
        {            
            return Flatten(this.symbolMap.Select( keyAndValue => keyAndValue.Value));
        }      

        public IEnumerable<Symbol> GetDeclAndDefSymbols(string name)
        {
            return this[name].Where(sym => sym.IsDeclaration || sym.IsDefinition);
        }
       
        public IEnumerable<Symbol> GetTypeDeclSymbols(string name)
        {
            return this[name].Where(sym => sym.IsType);
        }
        
        /// <summary>
        /// Returns the first symbol, in dictionary order, whose name span contains the point, or
        /// null if none does.
        /// </summary>
        public Symbol GetSymbolAt(string filePath, int line, int col)
        {
            return this.GetAllSymbols().Where(sym => sym.IsAt(filePath, line, col)).FirstOrDefault();
        }


        public IEnumerable<Symbol> GetDeclaredTypeNames()
        {
            return this.GetAllSymbols().Where( sym => sym.IsType);
        }

        private IEnumerable<Symbol> Flatten(IEnumerable<List<Symbol>> symbolLists)
        {
            return symbolLists.SelectMany( x=> x );
        }

    }
}
