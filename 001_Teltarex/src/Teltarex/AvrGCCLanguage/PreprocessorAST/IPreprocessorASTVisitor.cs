/*
 * Declares one Visit overload for each preprocessor syntax-tree node kind, from the whole file
 * down to single directives and plain text.
 */
namespace Teltarex.AvrGCCLanguage.PreprocessorAST {
	public interface IPreprocessorASTVisitor {
		void Visit(PPFileNode fileNode);
		void Visit(PPConditionNode conditionNode);
		/// <summary>
		/// C# picks an overload by the argument's compile-time type, so an if node reaches this
		/// overload only when it is typed as PPIfNode.
		/// </summary>
		void Visit(PPIfNode conditionNode);
		void Visit(PPElseOrElseIfNode conditionNode);
		void Visit(PPIncludeNode includeNode);
		void Visit(PPTextNode textNode);
		void Visit(PPDefineNode defineNode);
		void Visit(PPUndefNode undefNode);
		void Visit(PPLineNode lineNode);
		void Visit(PPPragmaNode pragmaNode);
		void Visit(PPErrorNode errorNode);
		void Visit(PPNullDirectiveNode nullDirectiveNode);
		void Visit(PPNonDirectiveNode nonDirectiveNode);
	}
}
