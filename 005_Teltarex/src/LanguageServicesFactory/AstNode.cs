/*
 * Base for syntax tree nodes with a source span and child list. Only subclasses can construct one,
 * and Children always starts as an empty list.
 */
using System.Collections.Generic;
namespace LanguageServicesFactory
{
    public class AstNode
    {
        public LocationInfo Start { get; set; }
        public List<AstNode> Children { get; set; }
        public LocationInfo End { get; set; }

        protected AstNode()
        {
            this.Children = new List<AstNode>();
        }

        protected AstNode( LocationInfo start, LocationInfo end) : this()
        {
            this.Start = start;
            this.End = end;
        }
    }
}
