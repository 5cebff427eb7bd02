/*
 * Base for named symbols tied to a syntax node and a scope. The four kind flags are false here and
 * can be overridden.
 */
using System;
using System.Linq;
namespace LanguageServicesFactory
{
    public class Symbol
    {
        public string Name { get; protected set; }
        public AstNode Node { get; protected set; }
        public Scope Scope { get; set; }
        public LocationInfo NameLocation { get; protected set; }

        /// <summary>
        /// Tests only the span of the name, not the span of the whole node.
        /// </summary>
        public bool IsAt(string filePath, int line,  int col)
        {
            return NameLocation.Contains(filePath, line, col);
        }

        public virtual bool IsDeclaration { get { return false; } }
        public virtual bool IsDefinition { get { return false; } }
        public virtual bool IsReference { get { return false; } }
        public virtual bool IsType { get { return false; } }
    }
}
