/*
 * Preprocessor tree root whose Start and End stay null; Add appends nodes to Children, and Accept
 * visits the root before them.
 */
namespace Teltarex.AvrGCCLanguage.PreprocessorAST
{
    public class PPFileNode : PPNode
    {
        public void Add(PPNode node)
        {
            this.Children.Add(node);
        }

        public override void Accept(IPreprocessorASTVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
        }
    }
}
