/*
 * Groups, in one value type, a string and one slot for each syntax-tree node kind or node list the
 * C parser works with. Each slot is a public field, so any code can read or set any of them. A
 * default value has every field null. Because it is a struct, assigning it copies the field
 * references only, so any two copies share the same node objects and lists.
 */
using System.Collections.Generic;
using Teltarex.AvrGCCLanguage.Lexer;
using Teltarex.AvrGCCLanguage.Utilities;
using Teltarex.VsIde.AvrStudio.Language.Services.AvrGCCLanguage;


namespace AvrGccLanguage.Parsing
{
    /// <summary>
    /// Nothing ties the fields together, so no rule says which ones are set at the same time.
    /// </summary>
    public struct CodeFragment
    {
        /// <summary>
        /// The only field that is not a syntax-tree node or a list of nodes.
        /// </summary>
        public string str;
        public Teltarex.AvrGCCLanguage.Ast.TranslationUnitNode fileNode;
        public Teltarex.AvrGCCLanguage.Ast.FunctionDefinitionNode functionDefinitionNode;
        public Teltarex.AvrGCCLanguage.Ast.ExternalDeclarationNode externalDeclarationNode;
        public Teltarex.AvrGCCLanguage.Ast.DeclarationNode declarationNode;
        public Teltarex.AvrGCCLanguage.Ast.DeclaratorNode declaratorNode;
        /// <summary>
        /// The list fields sit beside the single-node fields, so a caller can keep one node and a
        /// list of the same kind together.
        /// </summary>
        public List<Teltarex.AvrGCCLanguage.Ast.DeclaratorNode> declaratorNodes;
        public Teltarex.AvrGCCLanguage.Ast.DeclarationSpecifierNode declarationSpecifierNode;
        public Teltarex.AvrGCCLanguage.Ast.StorageClassNode storageClassNode;
        public Teltarex.AvrGCCLanguage.Ast.TypeQualifierNode typeQualifierNode;
        public List<Teltarex.AvrGCCLanguage.Ast.TypeQualifierNode> typeQualifierNodes;
        public Teltarex.AvrGCCLanguage.Ast.FunctionSpecifierNode functionSpecifierNode;
        public Teltarex.AvrGCCLanguage.Ast.TypeSpecifierNode typeSpecifierNode;
        public Teltarex.AvrGCCLanguage.Ast.StructSpecifierNode structSpecifierNode;
        /// <summary>
        /// Holds a StructDefinitionNode, whatever the field name says.
        /// </summary>
        public Teltarex.AvrGCCLanguage.Ast.StructDefinitionNode structDeclaratorNode;
        public Teltarex.AvrGCCLanguage.Ast.EnumSpecifierNode enumSpecifierNode;
        /// <summary>
        /// Holds an EnumDefinitionNode, whatever the field name says.
        /// </summary>
        public Teltarex.AvrGCCLanguage.Ast.EnumDefinitionNode enumDeclarationNode;
        public List<Teltarex.AvrGCCLanguage.Ast.DeclarationNode> structMemberDeclarationNodes;
        public List<Teltarex.AvrGCCLanguage.Ast.IdentifierDeclaratorNode> enumMemberDeclaratorNodes;
        public Teltarex.AvrGCCLanguage.Ast.IdentifierDeclaratorNode enumMemberDeclaratorNode;
        public Teltarex.AvrGCCLanguage.Ast.PointerDeclaratorNode pointerNode;
        public Teltarex.AvrGCCLanguage.Ast.ParameterDeclarationNode parameterNode;
        public List<Teltarex.AvrGCCLanguage.Ast.ParameterDeclarationNode> parameterNodes;
        public Teltarex.AvrGCCLanguage.Ast.Expressions.ExpressionNode expressionNode;
        public List<Teltarex.AvrGCCLanguage.Ast.Expressions.ExpressionNode> expressionNodes;
        public Teltarex.AvrGCCLanguage.Ast.Statements.StatementNode statementNode;
        public Teltarex.AvrGCCLanguage.Ast.Statements.CompoundStatementNode compoundStatementNode;
        public List<Teltarex.AvrGCCLanguage.Ast.Statements.StatementNode> statementNodes;
        public Teltarex.AvrGCCLanguage.Ast.TypeNameNode typenameNode;
    }
}
