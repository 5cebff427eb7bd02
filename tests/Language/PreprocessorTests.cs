/*
 * Runs the preprocessor parser over short C sources and checks the tree it builds under FileNode.
 * Sources reach the parser through a BackslashNewlineEscapingScanner, either set from a string by
 * Parsed or read from a byte stream; the stream cases cover an empty file and UTF-16 with a byte
 * order mark. A visitor that records only text nodes checks that Accept reaches text nested inside
 * a condition.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AvrGccLanguage.PreprocessorLexing;
using AvrGccLanguage.PreprocessorParsing;
using Teltarex.AvrGCCLanguage.PreprocessorAST;
using Xunit;

namespace Tests.GccLanguage
{
    public class PreprocessorTests
    {
        [Fact]
        public void DefinesIncludesAndConditionalsBecomeTheirNodes()
        {
            // The define spans two physical lines joined by backslash-newline. Because the very
            // next child is the condition, the continuation was folded into one define node rather
            // than leaving a text node behind.
            var parser = Parsed("#include <avr/io.h>\n#define F_CPU \\\n 8000000UL\n#ifdef DEBUG\nint x;\n#else\nint y;\n#endif\n#undef F_CPU\n");

            var nodes = parser.FileNode.Children;
            Assert.Equal("<avr/io.h>", ((PPIncludeNode)nodes[0]).HeaderName);
            Assert.Equal("F_CPU", ((PPDefineNode)nodes[1]).Identifier);
            var condition = (PPConditionNode)nodes[2];
            Assert.Equal("DEBUG", condition.IfNode.Identifier);
            // Each branch holds a single text node: int x; in the if branch and int y; in the else
            // branch.
            Assert.IsType<PPTextNode>(condition.IfNode.Children.Single());
            Assert.IsType<PPTextNode>(condition.ElseNode.Children.Single());
            Assert.Equal("F_CPU", ((PPUndefNode)nodes[3]).Identifier);
        }

        [Fact]
        public void AVisitorIsShownTheTextBetweenDirectives()
        {
            var parser = Parsed("#ifdef DEBUG\nint x;\n#endif\n");
            var visitor = new TextVisitor();

            parser.FileNode.Accept(visitor);

            // Assert.Same checks that the visitor was given the node instance held in the tree,
            // reached through the file node and the condition's if branch.
            Assert.Same(((PPConditionNode)parser.FileNode.Children[0]).IfNode.Children.Single(), visitor.Texts.First());
        }

        /// <summary>
        /// The source parsed by the preprocessor parser from the backslash-newline scanner.
        /// </summary>
        private static PreprocessorParser Parsed(string source)
        {
            var scanner = new BackslashNewlineEscapingScanner();
            scanner.SetSource(source, 0);
            var parser = new PreprocessorParser { scanner = scanner };
            Assert.True(parser.Parse());
            return parser;
        }

        /// <summary>
        /// The interface has an overload for every node type, so each one must be implemented even
        /// where it does nothing; only text nodes are collected.
        /// </summary>
        private sealed class TextVisitor : IPreprocessorASTVisitor
        {
            public readonly List<PPTextNode> Texts = new List<PPTextNode>();
            public void Visit(PPTextNode textNode) { Texts.Add(textNode); }
            public void Visit(PPFileNode fileNode) { }
            public void Visit(PPConditionNode conditionNode) { }
            public void Visit(PPIfNode conditionNode) { }
            public void Visit(PPElseOrElseIfNode conditionNode) { }
            public void Visit(PPIncludeNode includeNode) { }
            public void Visit(PPDefineNode defineNode) { }
            public void Visit(PPUndefNode undefNode) { }
            public void Visit(PPLineNode lineNode) { }
            public void Visit(PPPragmaNode pragmaNode) { }
            public void Visit(PPErrorNode errorNode) { }
            public void Visit(PPNullDirectiveNode nullDirectiveNode) { }
            public void Visit(PPNonDirectiveNode nonDirectiveNode) { }
        }

        [Fact]
        public void AnEmptyFileGivesAFileNodeWithoutChildren()
        {
            // A zero-byte stream must still parse successfully and give a file node with no
            // children.
            var parser = new PreprocessorParser { scanner = new BackslashNewlineEscapingScanner(new MemoryStream(new byte[0])) };

            Assert.True(parser.Parse());
            Assert.Empty(parser.FileNode.Children);
        }

        [Fact]
        public void AUtf16FileWithByteOrderMarkIsScannedToItsEnd()
        {
            var text = "#define F_CPU 8000000UL\n";
            foreach (var encoding in new[] { Encoding.Unicode, Encoding.BigEndianUnicode })
            {
                // GetPreamble supplies each encoding's byte order mark, little-endian first and
                // then big-endian. Single fails if the mark or the end of the input produced any
                // node besides the define.
                var bytes = encoding.GetPreamble().Concat(encoding.GetBytes(text)).ToArray();
                var parser = new PreprocessorParser { scanner = new BackslashNewlineEscapingScanner(new MemoryStream(bytes)) };

                Assert.True(parser.Parse());
                Assert.Equal("F_CPU", ((PPDefineNode)parser.FileNode.Children.Single()).Identifier);
            }
        }
    }
}
