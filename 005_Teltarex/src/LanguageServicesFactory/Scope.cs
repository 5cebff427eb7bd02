/*
 * A lexical region with its own symbol table, inner scopes and a link to the enclosing scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace LanguageServicesFactory
{
    public class Scope
    {
        public Scope()
        {
            this.SymbolTable = new SymbolTable();
            this.InnerScopes = new List<Scope>();
            this.SymbolTable.Scope = this;
            // If End is not set, the scope extends to the maximum line and column. Start has no
            // default and must be set before Contains is called.
            this.End = new LocationInfo(int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue);
        }

        public LocationInfo Start { get; set; }
        public LocationInfo End { get; set; }
        public SymbolTable SymbolTable { get; internal set; }
        public List<Scope> InnerScopes { get; private set; }
        public Scope OuterScope { get; set; }

        public bool Contains(string filePath, int line, int col)
        {
            var location = new LocationInfo(this.Start.StartLine, this.Start.StartColumn, this.End.EndLine, this.End.EndColumn);
            location.FileName = this.Start.FileName;
            return location.Contains(filePath, line, col);
        }

        public bool Contains(Scope otherScope)
        {
            // Both the other scope's start point and its end point must lie inside, each checked
            // against that point's own file name.
            return Contains(otherScope.Start.FileName, otherScope.Start.StartLine, otherScope.Start.StartColumn) && Contains(otherScope.End.FileName, otherScope.End.EndLine, otherScope.End.EndColumn);
        }
    }
}
