/*
 * Token kinds and a semantic-value struct for a preprocessor parser, whose values build nodes of a
 * preprocessor syntax tree.
 */
namespace AvrGccLanguage.PreprocessorParsing
{
	using System.Collections.Generic;
	using Teltarex.AvrGCCLanguage.PreprocessorAST;

	public enum Tokens
	{
		error = 36,
		EOF = 37,
		DEFINE = 38,
		IF = 39,
		IFDEF = 40,
		IFNDEF = 41,
		ELIF = 42,
		ELSE = 43,
		ENDIF = 44,
		INCLUDE = 45,
		UNDEF = 46,
		LINE = 47,
		PRAGMA = 48,
		NEWLINE = 49,
		HEADERNAME = 50,
		STRING_LITERAL = 51,
		ERROR = 52,
		IDENTIFIER = 53,
		UNKNOWN_DIRECTIVE = 54,
		/// <summary>
		/// The lexer-named members after maxParseToken all have larger values, which sets them
		/// apart from the tokens numbered below it.
		/// </summary>
		maxParseToken = 55,
		LEX_COMMENT = 56,
		LEX_ERROR = 57,
		LEX_WHITE = 58,
	}

	public struct ValueType
	{
		public PPFileNode fileNode;
		public PPNode generalNode;
		public List< PPNode > generalNodes;
		public PPConditionNode conditionNode;
		public PPIfNode ifNode;
		public PPElseOrElseIfNode elseOrElseIfNode;
		public List< PPElseOrElseIfNode > elseOrElseIfNodes;
		public string str;
	}
}
