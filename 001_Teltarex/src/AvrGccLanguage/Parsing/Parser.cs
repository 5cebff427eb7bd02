/*
 * Builds a syntax tree for C-style source and records its symbols while a shift-reduce parser
 * reduces grammar rules. DoAction gets the number of the rule just reduced and stores that rule's
 * result in yyval. It reads the rule's right-hand-side values from value_stack and their source
 * spans from location_stack, where top - 1 is the rule's last symbol and top - k is the first
 * symbol of a k-symbol rule. Lists grow left to right: each step appends to the list already built
 * for the left part and passes that same list object upward. Declarations, type names, struct and
 * enum specifiers and function definitions go through SymbolConverter.Convert into AddSymbols as
 * they are reduced, and cases 251 and 252 push and pop a BlockScope on ScopeStack around each
 * block, which the finished TranslationUnitNode in Result then sits above.
 */
using System.Collections.Generic;
using Teltarex.AvrGCCLanguage.Ast;
using Teltarex.AvrGCCLanguage.Ast.Expressions;
using Teltarex.AvrGCCLanguage.Ast.Statements;
using AvrGccLanguage.Lexing;
using Teltarex.AvrGCCLanguage.Scopes;
using Teltarex.AvrGCCLanguage.Symbols;
using Babel.ParserGenerator;

namespace AvrGccLanguage.Parsing
{
    public partial class Parser : ShiftReduceParser<CodeFragment, ExtendedLexLocation>
    {
        /// <summary>
        /// Runs once for each reduction, while the matched rule's entries are still on value_stack
        /// and location_stack, as every case's reads show. A rule number with no case here gets no
        /// semantic work from this method.
        /// </summary>
        protected override void DoAction(int action)
        {
            // The case labels are not in numeric order, for example 297 comes before 227. C#
            // matches a switch on the label's value, so where a case sits in the list has no
            // effect.
            switch (action)
            {
                #region lines 242 - 260
                // One-symbol rule, so the start and end location are both that token's location.
                // The identifier's text comes from the token's str value.
                case 4:
				#line 246 "Parser.gppg"
                {
                    yyval.expressionNode = new IdentifierExpressionNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1])
															{
																Name = value_stack.array[value_stack.top - 1].str
															};
                }
                break;
				#line default
                #endregion

                #region lines 262 - 306
                // The constant keeps its spelling as text in Constant and no numeric value is
                // computed here, so "0x10" and "16" stay different strings in the tree.
                case 5:
				#line 266 "Parser.gppg"
                {
                    yyval.expressionNode = new ConstantExpressionNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1])
															{
																Constant = value_stack.array[value_stack.top - 1].str
															};
                }
                break;
				#line default
                #endregion
                #region lines 265 - 268
                // Passes up the expression found at the second-to-last symbol and drops the value
                // of the last symbol. The node keeps its own span and is not widened to cover the
                // symbols around it.
                case 7:
				#line 273 "Parser.gppg"
                { yyval.expressionNode = value_stack.array[value_stack.top - 2].expressionNode; }
                break;
				#line default
                #endregion
                #region lines 267 - 270
                // Pass-through: the expression at the last symbol becomes the rule's result as is,
                // with no new node.
                case 8:
				#line 278 "Parser.gppg"
                { yyval.expressionNode = value_stack.array[value_stack.top - 1].expressionNode; }
                break;
				#line default
                #endregion
                #region lines 269 - 275
                // Four-symbol rule: the base expression is at top - 4 and the index at top - 2,
                // and the values at top - 3 and top - 1 are not read. The span runs from the
                // base's start to the last symbol, so in a[i] it covers everything from a to the
                // rule's final token.
                case 9:
				#line 284 "Parser.gppg"
                {
                    yyval.expressionNode = new ArrayIndexingExpressionNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1])
															   {
																   BaseNode = value_stack.array[value_stack.top - 4].expressionNode,
																   IndexNode = value_stack.array[value_stack.top - 2].expressionNode
															   };
                }
                break;
				#line default
                #endregion
                #region lines 274 - 281
                // Call with an empty argument list. BaseNode is the callee at top - 3, and
                // ParameterNodes is left as the node's constructor made it.
                case 10:
				#line 290 "Parser.gppg"
                {
                    yyval.expressionNode = new FunctionCallExpressionNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
															{
																BaseNode = value_stack.array[value_stack.top - 3].expressionNode
															};
                }
                break;
				#line default
                #endregion
                #region lines 281 - 289
                // Same as case 10, with the argument list at top - 2 built by cases 18 and 19.
                // AddRange copies that list's elements into ParameterNodes, so a later change to
                // the stack's list object does not reach this node.
                case 11:
				#line 298 "Parser.gppg"
                {
                    yyval.expressionNode = new FunctionCallExpressionNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1])
															   {
																   BaseNode = value_stack.array[value_stack.top - 4].expressionNode
															   };
                    (yyval.expressionNode as FunctionCallExpressionNode).ParameterNodes.AddRange(value_stack.array[value_stack.top - 2].expressionNodes);
                }
                break;
				#line default
                #endregion
                #region lines 288 - 297
                // Member access: the member name becomes its own IdentifierExpressionNode, located
                // at the last symbol and separate from the base at top - 3. The middle symbol's
                // value is not stored.
                case 12:
				#line 307 "Parser.gppg"
                {
                    yyval.expressionNode = new MemberReferenceExpressionNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
															   {
																   BaseNode = value_stack.array[value_stack.top - 3].expressionNode, MemberNode = new IdentifierExpressionNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1])
																																																{
																																																	Name = value_stack.array[value_stack.top - 1].str
																																																}
															   };
                }
                break;
				#line default
                #endregion
                #region lines 295 - 305
                // Identical to case 12 except that IsPointer is set. That flag is the only thing
                // in the node that tells the two member-access forms apart.
                case 13:
				#line 316 "Parser.gppg"
                {
                    yyval.expressionNode = new MemberReferenceExpressionNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
															   {
																   BaseNode = value_stack.array[value_stack.top - 3].expressionNode, MemberNode = new IdentifierExpressionNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1])
																																																{
																																																	Name = value_stack.array[value_stack.top - 1].str
																																																},
																   IsPointer = true
															   };
                }
                break;
				#line default
                #endregion
                #region lines 304 - 307
                // The operand at top - 2 is passed up unchanged and the last symbol's value is
                // dropped, so this rule adds no node of its own to the tree.
                case 14:
				#line 327 "Parser.gppg"
                { yyval.expressionNode = value_stack.array[value_stack.top - 2].expressionNode; }
                break;
				#line default
                #endregion
                #region lines 305 - 308
                // Same code as case 14 for another rule, so the two rules give results that cannot
                // be told apart in the tree.
                case 15:
				#line 332 "Parser.gppg"
                { yyval.expressionNode = value_stack.array[value_stack.top - 2].expressionNode; }
                break;
				#line default
                #endregion

                #region lines 309 - 317
                // Builds no node. It calls Match twice, each time with a location pair two slots
                // apart, (top - 6, top - 4) and (top - 3, top - 1), in this six-symbol rule.
                case 16:
				#line 339 "Parser.gppg"
                {
                    Match(location_stack.array[location_stack.top - 6], location_stack.array[location_stack.top - 4]);
                    Match(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]);
                }
                break;
				#line default
                #endregion
                // Same pattern as case 16 for a seven-symbol rule. The first pair is still two
                // slots apart, (top - 7, top - 5), but the second is three apart, (top - 4, top -
                // 1), so the extra symbol falls inside the second pair.
                case 17:
                {
                    Match(location_stack.array[location_stack.top - 7], location_stack.array[location_stack.top - 5]);
                    Match(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1]);
                }
                break;


                #region lines 320 - 321
                // Starts an argument list holding its first expression. Case 19 extends this same
                // list object instead of copying it.
                case 18:
				#line 349 "Parser.gppg"
                { yyval.expressionNodes = new List<ExpressionNode>() { value_stack.array[value_stack.top - 1].expressionNode }; }
                break;
				#line default
                #endregion
                #region lines 323 - 328
                // Left-recursive step: the list at top - 3 gets the expression at top - 1 and is
                // passed up as the result, and the middle symbol's value is not used. For f(a, b,
                // c), one list is created for a and then grows to a, b, c in source order.
                case 19:
				#line 356 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 3].expressionNodes.Add(value_stack.array[value_stack.top - 1].expressionNode);
                    yyval.expressionNodes = value_stack.array[value_stack.top - 3].expressionNodes;
                }
                break;
				#line default
                #endregion


                #region lines 332 - 352
                // The result is whatever ReverseChain returns, not the node found on the stack.
                // SymbolConverter.Convert is then given that returned node, so the two lines must
                // stay in this order for symbols to come from the same node that goes up the tree.
                case 20:
				#line 365 "Parser.gppg"
                {
                    yyval.expressionNode = value_stack.array[value_stack.top - 1].expressionNode.ReverseChain();
                    AddSymbols(SymbolConverter.Convert(yyval.expressionNode));
                }
                break;
				#line default
                #endregion
                #region lines 347 - 348
                // Builds no node. It passes the first and last locations of a three-symbol rule to
                // Match.
                case 25:
				#line 388 "Parser.gppg"
                {
                Match(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]); }
                break;
				#line default
                #endregion
                #region lines 357 - 358
                // Same as case 25 for another three-symbol rule: Match gets top - 3 and top - 1.
                case 27:
				#line 412 "Parser.gppg"
                {
                Match(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]); }
                break;
				#line default
                #endregion
                #region lines 367 - 368
                // Pairs top - 4 with top - 2, so the last symbol of this rule lies outside the
                // pair given to Match.
                case 35:
				#line 444 "Parser.gppg"
                {
                Match(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 2]); }
                break;
				#line default
                #endregion

                #region lines 396 - 397
                // Assignment node with Left from top - 3 and Right from top - 1. The middle
                // symbol's value is not stored, so nothing in the node records which assignment
                // symbol appeared.
                case 68:
				#line 570 "Parser.gppg"
                {
                    yyval.expressionNode = new AssignmentExpressionNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
														 {
															 Left = value_stack.array[value_stack.top - 3].expressionNode,
															 Right = value_stack.array[value_stack.top - 1].expressionNode
														 };
                }
                break;
				#line default
                #endregion
                #region lines 406 - 407
                // Pass-through of the last symbol's expression with no new node.
                case 80:
				#line 586 "Parser.gppg"
                { yyval.expressionNode = value_stack.array[value_stack.top - 1].expressionNode; }
                break;
				#line default
                #endregion

                #region lines 420 - 428
                // Declaration with specifiers and no declarator list: a two-symbol rule whose
                // second symbol adds nothing to the node. The span covers both symbols.
                case 83:
				#line 618 "Parser.gppg"
                {
                    yyval.declarationNode = new DeclarationNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1])
																{
																	DeclarationSpecifier = value_stack.array[value_stack.top - 2].declarationSpecifierNode
																};
                    // Empties the list object that case 201 or 202 stored, so a parameter list
                    // saved while this declaration was parsed is no longer there when case 251
                    // next calls HandleFunctionParameters. A function declarator's Parameters were
                    // filled by AddRange, for example in case 188, so they keep their elements.
                    ParameterDeclarationNodes.Clear();
                }
                break;
				#line default
                #endregion
                #region lines 421 - 429
                // Three-symbol variant of case 83. The specifier is at top - 3, and the value at
                // top - 2 is not read, so the node gets no declarators.
                case 84:
				#line 630 "Parser.gppg"
                {
                    yyval.declarationNode = new DeclarationNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
															   {
																   DeclarationSpecifier = value_stack.array[value_stack.top - 3].declarationSpecifierNode
															   };
                    ParameterDeclarationNodes.Clear();
                }
                break;
				#line default
                #endregion
                #region lines 422 - 430
                // Declarators come from the list that cases 96 and 97 built and are copied into
                // Declarators with AddRange. The specifier sits at top - 3.
                case 85:
				#line 642 "Parser.gppg"
                {
                    yyval.declarationNode = new DeclarationNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
																{
																	DeclarationSpecifier = value_stack.array[value_stack.top - 3].declarationSpecifierNode
																};
                    // AddRange copies the elements, so Declarators does not share the list object
                    // that cases 96 and 97 passed up.
                    yyval.declarationNode.Declarators.AddRange(value_stack.array[value_stack.top - 2].declaratorNodes);
                    ParameterDeclarationNodes.Clear();
                }
                break;
				#line default
                #endregion
                #region lines 423 - 431
                // Four-symbol variant: the specifier is at top - 4 and the declarator list at top
                // - 3. The values of the two symbols after the list are not stored.
                case 86:
				#line 657 "Parser.gppg"
                {
                    yyval.declarationNode = new DeclarationNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1])
															   {
																   DeclarationSpecifier = value_stack.array[value_stack.top - 4].declarationSpecifierNode
															   };
                    yyval.declarationNode.Declarators.AddRange(value_stack.array[value_stack.top - 3].declaratorNodes);
                    ParameterDeclarationNodes.Clear();
                }
                break;
				#line default
                #endregion

                #region lines 425 - 427
                // Starts a specifier node from a storage class. Its location is this first token
                // only; cases 88 to 94 add to the same node without widening that location.
                case 87:
				#line 673 "Parser.gppg"
                {
                    yyval.declarationSpecifierNode = new DeclarationSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]);
                    yyval.declarationSpecifierNode.StorageClass = value_stack.array[value_stack.top - 1].storageClassNode;
                }
                break;
				#line default
                #endregion
                #region lines 426 - 428
                // StorageClass holds one value, so a second storage class replaces the first. For
                // "static extern", static is reduced first, then this case overwrites it with
                // extern.
                case 88:
				#line 681 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 2].declarationSpecifierNode.StorageClass = value_stack.array[value_stack.top - 1].storageClassNode;
                    yyval.declarationSpecifierNode = value_stack.array[value_stack.top - 2].declarationSpecifierNode;
                }
                break;
				#line default
                #endregion
                #region lines 427 - 429
                // Starts a specifier node from a type specifier. The new node's location is that
                // single token.
                case 89:
				#line 688 "Parser.gppg"
                {
                    yyval.declarationSpecifierNode = new DeclarationSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]);
                    yyval.declarationSpecifierNode.TypeSpecifiers.Add(value_stack.array[value_stack.top - 1].typeSpecifierNode);
                }
                break;
				#line default
                #endregion
                #region lines 428 - 430
                // Type specifiers pile up in a collection on the node at top - 2, so "unsigned
                // long int" leaves three entries in source order on one node.
                case 90:
				#line 695 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 2].declarationSpecifierNode.TypeSpecifiers.Add(value_stack.array[value_stack.top - 1].typeSpecifierNode);
                    yyval.declarationSpecifierNode = value_stack.array[value_stack.top - 2].declarationSpecifierNode;
                }
                break;
				#line default
                #endregion
                #region lines 429 - 431
                // Starts a specifier node from a type qualifier.
                case 91:
				#line 702 "Parser.gppg"
                {
                    yyval.declarationSpecifierNode = new DeclarationSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]);
                    yyval.declarationSpecifierNode.TypeQualifiers.Add(value_stack.array[value_stack.top - 1].typeQualifierNode);
                }
                break;
				#line default
                #endregion
                #region lines 430 - 432
                // Qualifiers are added to a collection with no duplicate check, so two "const"
                // tokens give two entries.
                case 92:
				#line 709 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 2].declarationSpecifierNode.TypeQualifiers.Add(value_stack.array[value_stack.top - 1].typeQualifierNode);
                    yyval.declarationSpecifierNode = value_stack.array[value_stack.top - 2].declarationSpecifierNode;
                }
                break;
				#line default
                #endregion
                #region lines 431 - 433
                // Starts a specifier node from a function specifier.
                case 93:
				#line 716 "Parser.gppg"
                {
                    yyval.declarationSpecifierNode = new DeclarationSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]);
                    yyval.declarationSpecifierNode.FunctionSpecifier = value_stack.array[value_stack.top - 1].functionSpecifierNode;
                }
                break;
				#line default
                #endregion
                #region lines 432 - 434
                // FunctionSpecifier holds one value, like StorageClass in case 88, so a later
                // function specifier overwrites an earlier one.
                case 94:
				#line 723 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 2].declarationSpecifierNode.FunctionSpecifier = value_stack.array[value_stack.top - 1].functionSpecifierNode;
                    yyval.declarationSpecifierNode = value_stack.array[value_stack.top - 2].declarationSpecifierNode;
                }
                break;
				#line default
                #endregion
                #region lines 20 - 24
                // Passes up the specifier at top - 2 and ignores the last symbol's value, so that
                // symbol leaves no trace on the specifier node.
                case 95:
				#line 730 "Parser.gppg"
                { yyval.declarationSpecifierNode = value_stack.array[value_stack.top - 2].declarationSpecifierNode; }
                break;
				#line default
                #endregion

                #region lines 438 - 439
                // Starts the declarator list of a declaration with its first declarator.
                case 96:
				#line 752 "Parser.gppg"
                {
                    yyval.declaratorNodes = new List<DeclaratorNode>() { value_stack.array[value_stack.top - 1].declaratorNode };
                }
                break;
				#line default
                #endregion
                #region lines 441 - 447
                // Appends the declarator at top - 1 to the list at top - 3 and passes the same
                // list up. "int a, b, c;" therefore yields one list holding a, b and c in order.
                case 97:
				#line 759 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 3].declaratorNodes.Add(value_stack.array[value_stack.top - 1].declaratorNode);
                    yyval.declaratorNodes = value_stack.array[value_stack.top - 3].declaratorNodes;
                }
                break;
				#line default
                #endregion
                #region lines 446 - 447
                // Pass-through of a single declarator.
                case 98:
				#line 772 "Parser.gppg"
                { yyval.declaratorNode = value_stack.array[value_stack.top - 1].declaratorNode; }
                break;
				#line default
                #endregion
                #region lines 448 - 450
                // Keeps only the declarator at top - 3 and drops the values of the last two
                // symbols. Whatever follows the declarator in this rule does not reach the tree.
                case 99:
				#line 779 "Parser.gppg"
                { yyval.declaratorNode = value_stack.array[value_stack.top - 3].declaratorNode; }
                break;
				#line default
                #endregion

                #region lines 455 - 459
                // Storage class node whose Class is the token's text. Cases 101, 103, 104 and 105
                // repeat this for other tokens.
                case 100:
				#line 794 "Parser.gppg"
                {
                    yyval.storageClassNode = new StorageClassNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]) { Class = value_stack.array[value_stack.top - 1].str };
                }
                break;
				#line default
                #endregion
                #region lines 460 - 464
                case 101:
				#line 801 "Parser.gppg"
                {
                    yyval.storageClassNode = new StorageClassNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]) { Class = value_stack.array[value_stack.top - 1].str };
                }
                break;
				#line default
                #endregion
                #region lines 461 - 466
                // Unlike its neighbours, this reads both location and text from top - 2. The last
                // symbol of this two-symbol rule is in neither the span nor Class.
                case 102:
				#line 808 "Parser.gppg"
                {
                    yyval.storageClassNode = new StorageClassNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 2]) { Class = value_stack.array[value_stack.top - 2].str };
                }
                break;
				#line default
                #endregion
                #region lines 462 - 468
                case 103:
				#line 815 "Parser.gppg"
                {
                    yyval.storageClassNode = new StorageClassNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]) { Class = value_stack.array[value_stack.top - 1].str };
                }
                break;
				#line default
                #endregion
                #region lines 466 - 470
                case 104:
				#line 822 "Parser.gppg"
                {
                    yyval.storageClassNode = new StorageClassNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]) { Class = value_stack.array[value_stack.top - 1].str };
                }
                break;
				#line default
                #endregion
                #region lines 467 - 471
                case 105:
				#line 829 "Parser.gppg"
                {
                    yyval.storageClassNode = new StorageClassNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]) { Class = value_stack.array[value_stack.top - 1].str };
                }
                break;
				#line default
                #endregion
                #region lines 477 - 502
                // Built-in type specifier named by the token's text. Cases 107 to 117 repeat this
                // line for other tokens, so the name string alone tells the specifiers apart.
                case 106:
				#line 848 "Parser.gppg"
                {
                    yyval.typeSpecifierNode = new TypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 1].str);
                }
                break;
				#line default
                #endregion
                #region lines 478 - 506
                case 107:
				#line 852 "Parser.gppg"
                {
                    yyval.typeSpecifierNode = new TypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 1].str);
                }
                break;
				#line default
                #endregion
                #region lines 479 - 510
                case 108:
				#line 856 "Parser.gppg"
                {
                    yyval.typeSpecifierNode = new TypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 1].str);
                }
                break;
				#line default
                #endregion
                #region lines 480 - 511
                case 109:
				#line 860 "Parser.gppg"
                {
                    yyval.typeSpecifierNode = new TypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 1].str);
                }
                break;
				#line default
                #endregion
                #region lines 481 - 512
                case 110:
				#line 864 "Parser.gppg"
                {
                    yyval.typeSpecifierNode = new TypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 1].str);
                }
                break;
				#line default
                #endregion
                #region lines 482 - 513
                case 111:
				#line 868 "Parser.gppg"
                {
                    yyval.typeSpecifierNode = new TypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 1].str);
                }
                break;
				#line default
                #endregion
                #region lines 483 - 514
                case 112:
				#line 872 "Parser.gppg"
                {
                    yyval.typeSpecifierNode = new TypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 1].str);
                }
                break;
				#line default
                #endregion
                #region lines 484 - 515
                case 113:
				#line 876 "Parser.gppg"
                {
                    yyval.typeSpecifierNode = new TypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 1].str);
                }
                break;
				#line default
                #endregion
                #region lines 485 - 516
                case 114:
				#line 880 "Parser.gppg"
                {
                    yyval.typeSpecifierNode = new TypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 1].str);
                }
                break;
				#line default
                #endregion
                #region lines 486 - 517
                case 115:
				#line 884 "Parser.gppg"
                {
                    yyval.typeSpecifierNode = new TypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 1].str);
                }
                break;
				#line default
                #endregion
                case 116:
                {
                    yyval.typeSpecifierNode = new TypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 1].str);
                }
                break;
                case 117:
                {
                    yyval.typeSpecifierNode = new TypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 1].str);
                }
                break;
                #region lines 493 - 494
                // A struct specifier is stored where a type specifier is expected, so a
                // StructSpecifierNode must be assignable to the typeSpecifierNode field.
                case 118:
				#line 912 "Parser.gppg"
                { yyval.typeSpecifierNode = value_stack.array[value_stack.top - 1].structSpecifierNode; }
                break;
				#line default
                #endregion
                #region lines 494 - 495
                // Same as case 118 for an enum specifier; it passes up unchanged.
                case 119:
				#line 920 "Parser.gppg"
                { yyval.typeSpecifierNode = value_stack.array[value_stack.top - 1].enumSpecifierNode; }
                break;
				#line default
                #endregion
                #region lines 495 - 496
                // A one-symbol type specifier carried as a string becomes a
                // UserDefinedTypeSpecifierNode. Type and TypeNameNode.Name are both set from that
                // same string.
                case 120:
				#line 931 "Parser.gppg"
                {
                yyval.typeSpecifierNode = new UserDefinedTypeSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1])
															 {
																 Type = value_stack.array[value_stack.top - 1].str,
																 TypeNameNode =
																	 new IdentifierDeclaratorNode(location_stack.array[location_stack.top - 1],
																								  location_stack.array[location_stack.top - 1])
																		 {Name = value_stack.array[value_stack.top - 1].str}
															 };
                // Registered as soon as this specifier is reduced, so its symbols are added before
                // the enclosing declaration is complete.
                AddSymbols(SymbolConverter.Convert(yyval.typeSpecifierNode as UserDefinedTypeSpecifierNode));
                }
                break;
				#line default
                #endregion

                #region lines 502 - 509
                // Struct definitions built in cases 123 and 124 call no AddSymbols there; their
                // symbols are registered here, when the definition is used as a specifier.
                case 121:
				#line 950 "Parser.gppg"
                {
                    yyval.structSpecifierNode = value_stack.array[value_stack.top - 1].structDeclaratorNode;
                    AddSymbols(SymbolConverter.Convert(value_stack.array[value_stack.top - 1].structDeclaratorNode));
                }
                break;
				#line default
                #endregion
                #region lines 503 - 510
                // Reference to a struct by name. The span covers both symbols, and the name at top
                // - 1 fills both TypeNameNode.Name and Type before the symbols are registered.
                case 122:
				#line 957 "Parser.gppg"
                {
                        yyval.structSpecifierNode = new StructSpecifierNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1]);
                    yyval.structSpecifierNode.TypeNameNode = new IdentifierDeclaratorNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]) { Name = value_stack.array[value_stack.top - 1].str };
                    yyval.structSpecifierNode.Type = value_stack.array[value_stack.top - 1].str;
                    AddSymbols(SymbolConverter.Convert(yyval.structSpecifierNode as StructSpecifierNode));
                }
                break;
				#line default
                #endregion
                #region lines 505 - 507
                // Named definition over six symbols: the name is at top - 5 and the member list at
                // top - 3. Type is not set here, unlike case 122.
                case 123:
				#line 968 "Parser.gppg"
                {
                    yyval.structDeclaratorNode = new StructDefinitionNode(location_stack.array[location_stack.top - 6], location_stack.array[location_stack.top - 1])
																 {
																	 TypeNameNode =
																		 new IdentifierDeclaratorNode(location_stack.array[location_stack.top - 5],
																									  location_stack.array[location_stack.top - 5])
																			 {Name = value_stack.array[value_stack.top - 5].str}
																 };
                    // Copies the members built by cases 129 and 130 into the definition.
                    yyval.structDeclaratorNode.Members.AddRange(value_stack.array[value_stack.top - 3].structMemberDeclarationNodes);
                }
                break;
				#line default
                #endregion
                #region lines 506 - 508
                // Anonymous definition over five symbols: TypeNameNode stays unset and the members
                // come from top - 3.
                case 124:
				#line 978 "Parser.gppg"
                {
                    yyval.structDeclaratorNode = new StructDefinitionNode(location_stack.array[location_stack.top - 5], location_stack.array[location_stack.top - 1]);
                    yyval.structDeclaratorNode.Members.AddRange(value_stack.array[value_stack.top - 3].structMemberDeclarationNodes);
                }
                break;
				#line default
                #endregion
                #region lines 514
                // Starts the struct member list with its first member declaration.
                case 129:
				#line 994 "Parser.gppg"
                { yyval.structMemberDeclarationNodes = new List<DeclarationNode>() { value_stack.array[value_stack.top - 1].declarationNode }; }
                break;
				#line default
                #endregion
                #region lines 515 - 521
                // Members follow one another with no separator slot: the list at top - 2 takes the
                // declaration at top - 1 and is passed up as the same object.
                case 130:
				#line 1000 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 2].structMemberDeclarationNodes.Add(value_stack.array[value_stack.top - 1].declarationNode);
                    yyval.structMemberDeclarationNodes = value_stack.array[value_stack.top - 2].structMemberDeclarationNodes;
                }
                break;
				#line default
                #endregion
                #region lines 516 - 526
                // Member declaration: specifier at top - 3 and declarators at top - 2. Unlike
                // cases 83 to 86, it leaves ParameterDeclarationNodes as it is.
                case 131:
				#line 1010 "Parser.gppg"
                {
                yyval.declarationNode = new DeclarationNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
		                   {
			                   DeclarationSpecifier = value_stack.array[value_stack.top - 3].declarationSpecifierNode
		                   };
                yyval.declarationNode.Declarators.AddRange(value_stack.array[value_stack.top - 2].declaratorNodes);
                }
                break;
				#line default
                #endregion


                #region lines 520 - 523
                // Left-recursive step: the type specifier at top - 1 is added to the existing
                // specifier node at top - 2, which is then passed up.
                case 132:
				#line 1029 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 2].declarationSpecifierNode.TypeSpecifiers.Add(value_stack.array[value_stack.top - 1].typeSpecifierNode);
                    yyval.declarationSpecifierNode = value_stack.array[value_stack.top - 2].declarationSpecifierNode;
                }
                break;
				#line default
                #endregion
                #region lines 521 - 524
                // Starts a member specifier node from a type specifier, located at that token.
                case 133:
				#line 1038 "Parser.gppg"
                {
                    yyval.declarationSpecifierNode = new DeclarationSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]);
                    yyval.declarationSpecifierNode.TypeSpecifiers.Add(value_stack.array[value_stack.top - 1].typeSpecifierNode);
                }
                break;
				#line default
                #endregion
                #region lines 522 - 525
                // Adds the qualifier at top - 1 to the specifier node at top - 2 and passes the
                // node up.
                case 134:
				#line 1045 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 2].declarationSpecifierNode.TypeQualifiers.Add(value_stack.array[value_stack.top - 1].typeQualifierNode);
                    yyval.declarationSpecifierNode = value_stack.array[value_stack.top - 2].declarationSpecifierNode;
                }
                break;
				#line default
                #endregion
                #region lines 523 - 526
                // Starts a member specifier node from a qualifier.
                case 135:
				#line 1054 "Parser.gppg"
                {
                    yyval.declarationSpecifierNode = new DeclarationSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]);
                    yyval.declarationSpecifierNode.TypeQualifiers.Add(value_stack.array[value_stack.top - 1].typeQualifierNode);
                }
                break;
				#line default
                #endregion

                #region lines 527 - 528
                // Starts the list of member declarators with its first entry.
                case 136:
				#line 1073 "Parser.gppg"
                {
                    yyval.declaratorNodes = new List<DeclaratorNode>() { value_stack.array[value_stack.top - 1].declaratorNode };
                }
                break;
				#line default
                #endregion
                #region lines 530 - 536
                // Appends the declarator at top - 1 to the list at top - 3, keeping source order.
                case 137:
				#line 1080 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 3].declaratorNodes.Add(value_stack.array[value_stack.top - 1].declaratorNode);
                    yyval.declaratorNodes = value_stack.array[value_stack.top - 3].declaratorNodes;
                }
                break;
				#line default
                #endregion
                #region lines 534 - 535
                // Pass-through of a single member declarator.
                case 138:
				#line 1093 "Parser.gppg"
                { yyval.declaratorNode = value_stack.array[value_stack.top - 1].declaratorNode; }
                break;
				#line default
                #endregion
                #region lines 535 - 537
                // Declarator with no name over two symbols. Neither symbol's value is stored, only
                // the span.
                case 139:
				#line 1100 "Parser.gppg"
                { yyval.declaratorNode = new AnonymousDeclaratorNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1]); }
                break;
				#line default
                #endregion
                #region lines 537 - 539
                // Keeps the declarator at top - 3 and drops the values of the symbols after it.
                case 140:
				#line 1107 "Parser.gppg"
                { yyval.declaratorNode = value_stack.array[value_stack.top - 3].declaratorNode; }
                break;
				#line default
                #endregion

                #region lines 543 - 547
                // Unnamed enum over five symbols, with the enumerator list at top - 3 passed into
                // the constructor. The local node is registered and then becomes the result, so
                // both steps use the same instance.
                case 143:
				#line 1129 "Parser.gppg"
                {
                var enumDefinitionNode = new EnumDefinitionNode(location_stack.array[location_stack.top - 5], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 3].enumMemberDeclaratorNodes);
                AddSymbols(SymbolConverter.Convert(enumDefinitionNode));
                yyval.enumSpecifierNode = enumDefinitionNode;
                }
                break;
				#line default
                #endregion
                #region lines 544 - 548
                // Named enum over six symbols: name at top - 5, enumerators at top - 3. The name
                // becomes an IdentifierDeclaratorNode located at its own token.
                case 144:
				#line 1136 "Parser.gppg"
                {
                var enumDefinitionNode = new EnumDefinitionNode(location_stack.array[location_stack.top - 6], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 3].enumMemberDeclaratorNodes) { TypeNameNode = new IdentifierDeclaratorNode(location_stack.array[location_stack.top - 5], location_stack.array[location_stack.top - 5]) { Name = value_stack.array[value_stack.top - 5].str } };
                AddSymbols(SymbolConverter.Convert(enumDefinitionNode));
                yyval.enumSpecifierNode = enumDefinitionNode;
                }
                break;
				#line default
                #endregion
                #region lines 545 - 549
                // Unnamed six-symbol form. The enumerator list is at top - 4, one slot further
                // left than in case 143, because one more symbol follows the list.
                case 145:
				#line 1143 "Parser.gppg"
                {
                var enumDefinitionNode = new EnumDefinitionNode(location_stack.array[location_stack.top - 6], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 4].enumMemberDeclaratorNodes);
                AddSymbols(SymbolConverter.Convert(enumDefinitionNode));
                yyval.enumSpecifierNode = enumDefinitionNode;
                }
                break;
				#line default
                #endregion
                #region lines 546 - 550
                // Named seven-symbol form: name at top - 6, list at top - 4, again with one extra
                // symbol after the list.
                case 146:
				#line 1151 "Parser.gppg"
                {
                var enumDefinitionNode = new EnumDefinitionNode(location_stack.array[location_stack.top - 7], location_stack.array[location_stack.top - 1], value_stack.array[value_stack.top - 4].enumMemberDeclaratorNodes) { TypeNameNode = new IdentifierDeclaratorNode(location_stack.array[location_stack.top - 6], location_stack.array[location_stack.top - 6]) { Name = value_stack.array[value_stack.top - 6].str } };
                AddSymbols(SymbolConverter.Convert(enumDefinitionNode));
                yyval.enumSpecifierNode = enumDefinitionNode;
                }
                break;
				#line default
                #endregion
                #region lines 547 - 551
                // Reference to an enum by name, with no member list. It registers symbols like the
                // definitions above.
                case 147:
				#line 1158 "Parser.gppg"
                {
                    yyval.enumSpecifierNode = new EnumSpecifierNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1])
															{
																TypeNameNode =
																	new IdentifierDeclaratorNode(location_stack.array[location_stack.top - 1],
																								 location_stack.array[location_stack.top - 1])
																		{Name = value_stack.array[value_stack.top - 1].str}
															};
                    AddSymbols(SymbolConverter.Convert(yyval.enumSpecifierNode as EnumSpecifierNode));
                }
                break;
				#line default
                #endregion

                #region lines 555
                // Starts the enumerator list with its first entry.
                case 150:
				#line 1176 "Parser.gppg"
                { yyval.enumMemberDeclaratorNodes = new List<IdentifierDeclaratorNode>() { value_stack.array[value_stack.top - 1].enumMemberDeclaratorNode }; }
                break;
				#line default
                #endregion
                #region lines 556 - 562
                // Appends the enumerator at top - 1 to the list at top - 3 and passes the same
                // list on.
                case 151:
				#line 1182 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 3].enumMemberDeclaratorNodes.Add(value_stack.array[value_stack.top - 1].enumMemberDeclaratorNode);
                    yyval.enumMemberDeclaratorNodes = value_stack.array[value_stack.top - 3].enumMemberDeclaratorNodes;
                }
                break;
				#line default
                #endregion
                #region lines 557 - 563
                // Enumerator given by name only. Its span is that one token.
                case 152:
				#line 1193 "Parser.gppg"
                {
                    yyval.enumMemberDeclaratorNode = new IdentifierDeclaratorNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1])
																   {
																	   Name = value_stack.array[value_stack.top - 1].str
																   };
                }
                break;
				#line default
                #endregion
                #region lines 558 - 564
                // The name is at top - 3 and the value at top - 1 is not stored. "A = 5" therefore
                // yields the same node as "A", and the span covers only the name.
                case 153:
				#line 1204 "Parser.gppg"
                {
                    yyval.enumMemberDeclaratorNode = new IdentifierDeclaratorNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 3])
																   {
																	   Name = value_stack.array[value_stack.top - 3].str
																   };
                }
                break;
				#line default
                #endregion

                #region lines 570 - 574
                // Type qualifier whose text comes from the token. Cases 155 and 156 do the same
                // for other tokens.
                case 154:
				#line 1241 "Parser.gppg"
                { yyval.typeQualifierNode = new TypeQualifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]) { Qualifier = value_stack.array[value_stack.top - 1].str }; }
                break;
				#line default
                #endregion
                #region lines 571 - 575
                case 155:
				#line 1245 "Parser.gppg"
                { yyval.typeQualifierNode = new TypeQualifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]) { Qualifier = value_stack.array[value_stack.top - 1].str }; }
                break;
				#line default
                #endregion
                #region lines 572 - 576
                case 156:
				#line 1249 "Parser.gppg"
                { yyval.typeQualifierNode = new TypeQualifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]) { Qualifier = value_stack.array[value_stack.top - 1].str }; }
                break;
				#line default
                #endregion

                #region lines 574 - 575
                // Function specifier whose text comes from the token.
                case 157:
				#line 1255 "Parser.gppg"
                { yyval.functionSpecifierNode = new FunctionSpecifierNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]) { Specifier = value_stack.array[value_stack.top - 1].str }; }
                break;
				#line default
                #endregion
                #region lines 593 - 594
                // The result is whatever ReverseAndInitializeChain returns for the declarator, not
                // necessarily the node found on the stack.
                case 175:
				#line 1293 "Parser.gppg"
                { yyval.declaratorNode = value_stack.array[value_stack.top - 1].declaratorNode.ReverseAndInitializeChain(); }
                break;
				#line default
                #endregion
                #region lines 594 - 599
                // Hangs the direct declarator under the node that GetInnermost returns, and makes
                // the outermost pointer the result. For "**p", case 194 builds an outer pointer
                // whose DerivedDeclarator is the inner one, and p is attached below the node
                // GetInnermost returns.
                case 176:
				#line 1299 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 2].pointerNode.GetInnermost().DerivedDeclarator = value_stack.array[value_stack.top - 1].declaratorNode;
                    yyval.declaratorNode = value_stack.array[value_stack.top - 2].pointerNode;
                }
                break;
				#line default
                #endregion
                #region lines 597 - 598
                // Pass-through of a declarator.
                case 177:
				#line 1307 "Parser.gppg"
                { yyval.declaratorNode = value_stack.array[value_stack.top - 1].declaratorNode; }
                break;
				#line default
                #endregion
                #region lines 598 - 599
                // Identifier declarator named by the token's text and located at that token.
                case 178:
				#line 1311 "Parser.gppg"
                { yyval.declaratorNode = new IdentifierDeclaratorNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]) { Name = value_stack.array[value_stack.top - 1].str }; }
                break;
				#line default
                #endregion
                #region lines 599 - 600
                // Passes up the declarator at top - 2 and drops the values of the surrounding
                // symbols.
                case 179:
				#line 1313 "Parser.gppg"
                { yyval.declaratorNode = value_stack.array[value_stack.top - 2].declaratorNode; }
                break;
				#line default
                #endregion
                #region lines 600 - 602
                // Array declarator: the declarator it derives from sits at the rule's first
                // symbol, top - 5 here. The symbols in between are not stored, so no array size
                // reaches the node. Cases 181 to 187 repeat this for rules of three to six
                // symbols.
                case 180:
				#line 1315 "Parser.gppg"
                {
                    yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 5], location_stack.array[location_stack.top - 1])
																{
																	DerivedDeclarator = value_stack.array[value_stack.top - 5].declaratorNode
																};
                }
                break;
				#line default
                #endregion
                #region lines 601 - 603
                case 181:
				#line 1322 "Parser.gppg"
                {
                yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1])
								{
									DerivedDeclarator = value_stack.array[value_stack.top - 4].declaratorNode
								};
                }
                break;
				#line default
                #endregion
                #region lines 602 - 604
                case 182:
				#line 1329 "Parser.gppg"
                {
                    yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1])
																{
																	DerivedDeclarator = value_stack.array[value_stack.top - 4].declaratorNode
																};
                }
                break;
				#line default
                #endregion
                #region lines 603 - 605
                case 183:
				#line 1336 "Parser.gppg"
                {
                    yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 6], location_stack.array[location_stack.top - 1])
																{
																	DerivedDeclarator = value_stack.array[value_stack.top - 6].declaratorNode
																};
                }
                break;
				#line default
                #endregion
                #region lines 604 - 606
                case 184:
				#line 1343 "Parser.gppg"
                {
                    yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 6], location_stack.array[location_stack.top - 1])
																{
																	DerivedDeclarator = value_stack.array[value_stack.top - 6].declaratorNode
																};
                }
                break;
				#line default
                #endregion
                #region lines 605 - 607
                case 185:
				#line 1350 "Parser.gppg"
                {
                    yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 5], location_stack.array[location_stack.top - 1])
																{
																	DerivedDeclarator = value_stack.array[value_stack.top - 5].declaratorNode
																};
                }
                break;
				#line default
                #endregion
                #region lines 606 - 608
                case 186:
				#line 1357 "Parser.gppg"
                {
                    yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1])
																{
																	DerivedDeclarator = value_stack.array[value_stack.top - 4].declaratorNode
																};
                }
                break;
				#line default
                #endregion
                #region lines 607 - 609
                case 187:
				#line 1364 "Parser.gppg"
                {
                    yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
																{
																	DerivedDeclarator = value_stack.array[value_stack.top - 3].declaratorNode
																};
                }
                break;
				#line default
                #endregion
                #region lines 610
                // Function declarator deriving from top - 4, with parameters at top - 2 from cases
                // 201 to 204. AddRange copies them, so when cases 83 to 86 later clear the shared
                // list, Parameters still holds them.
                case 188:
				#line 1372 "Parser.gppg"
                {
                    yyval.declaratorNode = new FunctionDeclaratorNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1])
																	{
																		DerivedDeclarator = value_stack.array[value_stack.top - 4].declaratorNode
																	};
                    (yyval.declaratorNode as FunctionDeclaratorNode).Parameters.AddRange(value_stack.array[value_stack.top - 2].parameterNodes);
                }
                break;
				#line default
                #endregion
                #region lines 612 - 613
                // Function declarator with an empty parameter list, deriving from the declarator
                // at top - 3.
                case 190:
				#line 1388 "Parser.gppg"
                {
                    yyval.declaratorNode = new FunctionDeclaratorNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
															{
																DerivedDeclarator = value_stack.array[value_stack.top - 3].declaratorNode
															};
                }
                break;
				#line default
                #endregion
                #region lines 613 - 615
                // Passes up the declarator at top - 2 and ignores the value of the last symbol.
                case 191:
				#line 1399 "Parser.gppg"
                { yyval.declaratorNode = value_stack.array[value_stack.top - 2].declaratorNode; }
                break;
				#line default
                #endregion
                #region lines 616 - 617
                // Single pointer with no qualifiers and no DerivedDeclarator yet. Case 176 or 215
                // attaches what it points to.
                case 192:
				#line 1410 "Parser.gppg"
                { yyval.pointerNode = new PointerDeclaratorNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]); }
                break;
				#line default
                #endregion
                #region lines 617 - 619
                // Pointer with the qualifier list at top - 1 copied into TypeQualifiers.
                case 193:
				#line 1417 "Parser.gppg"
                {
                    yyval.pointerNode = new PointerDeclaratorNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1]);
                    yyval.pointerNode.TypeQualifiers.AddRange(value_stack.array[value_stack.top - 1].typeQualifierNodes);
                }
                break;
				#line default
                #endregion
                #region lines 618 - 620
                // New outer pointer wrapping the chain at top - 1. The leftmost pointer token in
                // the source therefore becomes the outermost node of the chain.
                case 194:
				#line 1427 "Parser.gppg"
                {
                    yyval.pointerNode = new PointerDeclaratorNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1])
															{
																DerivedDeclarator = value_stack.array[value_stack.top - 1].pointerNode
															};
                }
                break;
				#line default
                #endregion
                #region lines 619 - 621
                // Same as case 194, with the qualifiers at top - 2 copied onto the new outer
                // pointer.
                case 195:
				#line 1435 "Parser.gppg"
                {
                yyval.pointerNode = new PointerDeclaratorNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
							{
								DerivedDeclarator = value_stack.array[value_stack.top - 1].pointerNode
							};
                yyval.pointerNode.TypeQualifiers.AddRange(value_stack.array[value_stack.top - 2].typeQualifierNodes);
                }
                break;
				#line default
                #endregion


                #region lines 621 - 623
                // Starts a qualifier list with its first qualifier.
                case 196:
				#line 1449 "Parser.gppg"
                {
                    yyval.typeQualifierNodes = new List<TypeQualifierNode>() { value_stack.array[value_stack.top - 1].typeQualifierNode };
                }
                break;
				#line default
                #endregion
                #region lines 624 - 626
                // Appends the qualifier at top - 1 to the list at top - 2, with no separator slot.
                case 198:
				#line 1463 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 2].typeQualifierNodes.Add(value_stack.array[value_stack.top - 1].typeQualifierNode );
                    yyval.typeQualifierNodes = value_stack.array[value_stack.top - 2].typeQualifierNodes;
                }
                break;
				#line default
                #endregion
                #region lines 625 - 627
                // Pass-through of a qualifier list.
                case 199:
				#line 1470 "Parser.gppg"
                { yyval.typeQualifierNodes = value_stack.array[value_stack.top - 1].typeQualifierNodes; }
                break;
				#line default
                #endregion
                #region lines 626 - 628
                // An empty rule yields an empty list rather than null, so an AddRange over it, as
                // in case 193, adds nothing.
                case 200:
				#line 1477 "Parser.gppg"
                { yyval.typeQualifierNodes = new List<TypeQualifierNode>(); }
                break;
				#line default
                #endregion

                #region lines 631 - 633
                // Besides passing the list up, this stores the same list object in
                // ParameterDeclarationNodes, where it stays until cases 83 to 86 clear it. In
                // "void f(int (*g)(char))" the inner list is reduced first, and the outer list
                // then replaces it here.
                case 201:
				#line 1487 "Parser.gppg"
                { yyval.parameterNodes = value_stack.array[value_stack.top - 1].parameterNodes;
                    ParameterDeclarationNodes = value_stack.array[value_stack.top - 1].parameterNodes; }
                break;
				#line default
                #endregion
                #region lines 633 - 635
                // Same as case 201 with the list at top - 3. The last two symbols add nothing to
                // the list.
                case 202:
				#line 1494 "Parser.gppg"
                { yyval.parameterNodes = value_stack.array[value_stack.top - 3].parameterNodes;
                    ParameterDeclarationNodes = value_stack.array[value_stack.top - 3].parameterNodes; }
                break;
				#line default
                #endregion
                #region lines 634 - 635
                // Starts the parameter list with its first parameter.
                case 203:
				#line 1501 "Parser.gppg"
                { yyval.parameterNodes = new List<ParameterDeclarationNode>() { value_stack.array[value_stack.top - 1].parameterNode }; }
                break;
				#line default
                #endregion
                #region lines 636 - 638
                // Appends the parameter at top - 1 to the list at top - 3. Because the list object
                // is the one case 201 later stores, these appends are what
                // HandleFunctionParameters can see.
                case 204:
				#line 1508 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 3].parameterNodes.Add(value_stack.array[value_stack.top - 1].parameterNode);
                    yyval.parameterNodes = value_stack.array[value_stack.top - 3].parameterNodes;
                }
                break;
				#line default
                #endregion
                #region lines 638 - 640
                // Parameter with a declarator: specifier at top - 2 and one declarator at top - 1.
                case 205:
				#line 1518 "Parser.gppg"
                {
                yyval.parameterNode = new ParameterDeclarationNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1])
						  {
							  DeclarationSpecifier = value_stack.array[value_stack.top - 2].declarationSpecifierNode
						  };
                yyval.parameterNode.Declarators.Add(value_stack.array[value_stack.top - 1].declaratorNode);
                }
                break;
				#line default
                #endregion
                #region lines 640 - 642
                // Same code as case 205 for another rule, so the two forms give identical nodes.
                case 206:
				#line 1529 "Parser.gppg"
                {
                    yyval.parameterNode = new ParameterDeclarationNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1])
													 {
														 DeclarationSpecifier = value_stack.array[value_stack.top - 2].declarationSpecifierNode
													 };
                    yyval.parameterNode.Declarators.Add(value_stack.array[value_stack.top - 1].declaratorNode);
                }
                break;
				#line default
                #endregion
                #region lines 104 - 110
                // Parameter with specifiers only. Declarators stays empty, which is how it differs
                // from cases 205 and 206.
                case 207:
				#line 1555 "Parser.gppg"
                {
                    yyval.parameterNode = new ParameterDeclarationNode(location_stack.array[location_stack.top - 1],
                                                                       location_stack.array[location_stack.top - 1])
                                          {
                                              DeclarationSpecifier = value_stack.array[value_stack.top - 1].declarationSpecifierNode
                                          };
                }
                break;
				#line default
                #endregion


                #region lines 645 - 647
                // Type name with no declarator, registered through SymbolConverter as soon as it
                // is reduced.
                case 210:
				#line 1568 "Parser.gppg"
                {
                    yyval.typenameNode = new TypeNameNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1])
															   {
																   DeclarationSpecifier = value_stack.array[value_stack.top - 1].declarationSpecifierNode
															   };
                    AddSymbols(SymbolConverter.Convert(yyval.typenameNode));
                }
                break;
				#line default
                #endregion
                #region lines 647 - 649
                // The span uses top - 2 for both ends, so it covers only the specifier part while
                // Declarator holds the node from top - 1.
                case 211:
				#line 1580 "Parser.gppg"
                {
                yyval.typenameNode = new TypeNameNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 2])
						   {
							   DeclarationSpecifier = value_stack.array[value_stack.top - 2].declarationSpecifierNode,
							   Declarator =value_stack.array[value_stack.top - 1].declaratorNode
						   };
                AddSymbols(SymbolConverter.Convert(yyval.typenameNode));
                }
                break;
				#line default
                #endregion

                #region lines 651 - 653
                // Abstract declarator: the result is whatever ReverseAndInitializeChain returns,
                // as in case 175.
                case 212:
				#line 1597 "Parser.gppg"
                { yyval.declaratorNode = value_stack.array[value_stack.top - 1].declaratorNode.ReverseAndInitializeChain(); }
                break;
				#line default
                #endregion
                #region lines 653 - 654
                // A lone pointer stands as a whole abstract declarator.
                case 213:
				#line 1602 "Parser.gppg"
                { yyval.declaratorNode = new PointerDeclaratorNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]); }
                break;
				#line default
                #endregion
                #region lines 654 - 656
                // Pass-through of an abstract declarator.
                case 214:
				#line 1609 "Parser.gppg"
                { yyval.declaratorNode = value_stack.array[value_stack.top - 1].declaratorNode; }
                break;
				#line default
                #endregion
                #region lines 655 - 657
                // Same attachment as case 176: the direct abstract declarator goes under the node
                // GetInnermost returns, and the outer pointer is the result.
                case 215:
				#line 1616 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 2].pointerNode.GetInnermost().DerivedDeclarator = value_stack.array[value_stack.top - 1].declaratorNode;
                    yyval.declaratorNode = value_stack.array[value_stack.top - 2].pointerNode;
                }
                break;
				#line default
                #endregion
                #region lines 656 - 657
                // Passes up the declarator at top - 2 and ignores the last symbol's value.
                case 216:
				#line 1624 "Parser.gppg"
                { yyval.declaratorNode = value_stack.array[value_stack.top - 2].declaratorNode; }
                break;
				#line default
                #endregion
                #region lines 657 - 658
                // Abstract array over two symbols with nothing to derive from, so
                // DerivedDeclarator stays unset.
                case 217:
				#line 1630 "Parser.gppg"
                { yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1]); }
                break;
				#line default
                #endregion
                #region lines 658 - 660
                // Three-symbol abstract array, also with no DerivedDeclarator; the value of the
                // middle symbol is not stored.
                case 218:
				#line 1637 "Parser.gppg"
                { yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]); }
                break;
				#line default
                #endregion
                #region lines 659 - 661
                // Abstract array deriving from the declarator at top - 3.
                case 219:
				#line 1644 "Parser.gppg"
                {
                    yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
															{
																DerivedDeclarator = value_stack.array[value_stack.top - 3].declaratorNode
															};
                }
                break;
				#line default
                #endregion
                #region lines 660 - 662
                // Abstract array deriving from the declarator at top - 4; the symbols after it are
                // not stored.
                case 220:
				#line 1651 "Parser.gppg"
                {
                    yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1])
															{
																DerivedDeclarator = value_stack.array[value_stack.top - 4].declaratorNode
															};
                }
                break;
				#line default
                #endregion
                #region lines 661
                // Three-symbol abstract array with no DerivedDeclarator, like case 218.
                case 221:
				#line 1658 "Parser.gppg"
                { yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]); }
                break;
				#line default
                #endregion
                #region lines 662 - 664
                // Abstract array deriving from top - 4, like case 220 for another rule.
                case 222:
				#line 1665 "Parser.gppg"
                {
                    yyval.declaratorNode = new ArrayDeclaratorNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1])
															{
																DerivedDeclarator = value_stack.array[value_stack.top - 4].declaratorNode
															};
                }
                break;
				#line default
                #endregion
                #region lines 663 - 665
                // Abstract function with no parameters and nothing to derive from.
                case 223:
				#line 1672 "Parser.gppg"
                { yyval.declaratorNode = new FunctionDeclaratorNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1]); }
                break;
				#line default
                #endregion
                #region lines 664 - 666
                // Abstract function with parameters copied from top - 2 and no DerivedDeclarator.
                case 224:
				#line 1677 "Parser.gppg"
                {
                    yyval.declaratorNode = new FunctionDeclaratorNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]);
                    (yyval.declaratorNode as FunctionDeclaratorNode).Parameters.AddRange(value_stack.array[value_stack.top - 2].parameterNodes);
                }
                break;
				#line default
                #endregion
                #region lines 665 - 667
                // Abstract function deriving from top - 3 with no parameters.
                case 225:
				#line 1686 "Parser.gppg"
                {
                    yyval.declaratorNode = new FunctionDeclaratorNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
															{
																DerivedDeclarator = value_stack.array[value_stack.top - 3].declaratorNode
															};
                }
                break;
				#line default
                #endregion
                #region lines 666 - 668
                // Abstract function deriving from top - 4, with parameters copied from top - 2.
                case 226:
				#line 1693 "Parser.gppg"
                {
                    yyval.declaratorNode = new FunctionDeclaratorNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 2])
															{
																DerivedDeclarator = value_stack.array[value_stack.top - 4].declaratorNode
															};
                    (yyval.declaratorNode as FunctionDeclaratorNode).Parameters.AddRange(value_stack.array[value_stack.top - 2].parameterNodes);
                }
                break;
				#line default
                #endregion

                #region lines 775 - 780
                // Function definition from specifier, declarator and body. No symbols are added
                // here; case 294 registers them when the definition becomes an external
                // declaration.
                case 297:
				#line 1885 "Parser.gppg"
                {
                    yyval.functionDefinitionNode = new FunctionDefinitionNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
																	  {
																		  DeclarationSpecifier =
																			  value_stack.array[value_stack.top - 3].declarationSpecifierNode,
																		  Declarator = value_stack.array[value_stack.top - 2].declaratorNode,
																		  Body = value_stack.array[value_stack.top - 1].compoundStatementNode
																	  };
                }
                break;
				#line default
                #endregion

                #region lines 784 - 791
                // Pass-through of an expression.
                case 227:
				#line 1900 "Parser.gppg"
                {
                    yyval.expressionNode = value_stack.array[value_stack.top - 1].expressionNode;
                }
                break;
				#line default
                #endregion

                #region lines 923 - 928
                // Empty block over four symbols. The span runs from top - 4 to top - 2, leaving
                // the last symbol out.
                case 249:
				#line 2046 "Parser.gppg"
                {
                    yyval.compoundStatementNode = new CompoundStatementNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 2]);
                }
                break;
				#line default
                #endregion
                #region lines 924 - 929
                // Block with statements at top - 3 over five symbols, using the same span rule as
                // case 249: from the first symbol to the second-to-last.
                case 250:
				#line 2053 "Parser.gppg"
                {
                    yyval.compoundStatementNode = new CompoundStatementNode(location_stack.array[location_stack.top - 5], location_stack.array[location_stack.top - 2]);
                    // Copies the statement list built by cases 253 and 254 into the block.
                    yyval.compoundStatementNode.Statements.AddRange(value_stack.array[value_stack.top - 3].statementNodes);
                }
                break;
				#line default
                #endregion
                #region lines 925 - 935
                // Opens a new BlockScope at the last symbol's location. Reductions between here
                // and case 252, such as the AddSymbols call in case 255, run while this scope is
                // on top of ScopeStack.
                case 251:
				#line 2060 "Parser.gppg"
                {
                    ScopeStack.Push(new BlockScope(location_stack.array[location_stack.top - 1]));
                    // Called after the push, so it runs with the new block as ScopeStack.Current
                    // and with whatever parameter list case 201 or 202 last stored.
                    HandleFunctionParameters();
                }
                break;
				#line default
                #endregion
                #region lines 928 - 938
                case 252:
				#line 2067 "Parser.gppg"
                {
                    // End is set while this block is still Current; with the two lines swapped,
                    // End would be set on whatever scope Current then refers to.
                    ScopeStack.Current.End = location_stack.array[location_stack.top - 1].ToLocationInfo();
                    ScopeStack.Pop();
                }
                break;
				#line default
                #endregion
                #region lines 962 - 963
                // Starts the statement list with its first statement.
                case 253:
				#line 2102 "Parser.gppg"
                { yyval.statementNodes = new List<StatementNode>() { value_stack.array[value_stack.top - 1].statementNode }; }
                break;
				#line default
                #endregion
                #region lines 963 - 964
                // Appends the statement at top - 1 to the list at top - 2 and passes the same list
                // on.
                case 254:
				#line 2108 "Parser.gppg"
                {
                    value_stack.array[value_stack.top - 2].statementNodes.Add(value_stack.array[value_stack.top - 1].statementNode);
                    yyval.statementNodes = value_stack.array[value_stack.top - 2].statementNodes;
                }
                break;
				#line default
                #endregion
                #region lines 964 - 965
                // A declaration inside a block becomes a statement node, and its symbols are
                // registered while the block scope from case 251 is on ScopeStack.
                case 255:
				#line 2118 "Parser.gppg"
                {
                    yyval.statementNode = new DeclarationStatementNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1])
					                          {
						                          Declaration = value_stack.array[value_stack.top - 1].declarationNode
					                          };
                    AddSymbols(SymbolConverter.Convert(value_stack.array[value_stack.top - 1].declarationNode));
                }
                break;
				#line default
                #endregion
                #region lines 965 - 967
                // Pass-through of a statement.
                case 256:
				#line 2130 "Parser.gppg"
                { yyval.statementNode = value_stack.array[value_stack.top - 1].statementNode; }
                break;
				#line default
                #endregion
                #region lines 966 - 967
                // Expression is left unset, so code reading an ExpressionStatementNode meets a
                // null Expression for this form.
                case 257:
				#line 2134 "Parser.gppg"
                {
                    yyval.statementNode = new ExpressionStatementNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]);
                } //Standalone semicolon is allowed
                break;
				#line default
                #endregion
                #region lines 967 - 969
                // Expression statement over two symbols, with the expression at top - 2.
                case 258:
				#line 2141 "Parser.gppg"
                {
                    yyval.statementNode = new ExpressionStatementNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1])
					                          {
						                          Expression = value_stack.array[value_stack.top - 2].expressionNode
					                          };
                }
                break;
				#line default
                #endregion
                #region lines 968 - 970
                // Three-symbol form with the expression at top - 3; the two trailing symbols'
                // values are not stored.
                case 259:
				#line 2150 "Parser.gppg"
                {
                    yyval.statementNode = new ExpressionStatementNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1])
					                          {
						                          Expression = value_stack.array[value_stack.top - 3].expressionNode
					                          };
                }
                break;
				#line default
                #endregion

                #region lines 1134
                // Registers symbols for the declaration at top - 3 without building a node.
                case 285:
				#line 2296 "Parser.gppg"
                { AddSymbols(SymbolConverter.Convert(value_stack.array[value_stack.top - 3].declarationNode)); }
                break;
				#line default
                #endregion
                #region lines 1136
                // Same as case 285 with the declaration at top - 4.
                case 286:
				#line 2302 "Parser.gppg"
                { AddSymbols(SymbolConverter.Convert(value_stack.array[value_stack.top - 4].declarationNode)); }
                break;
				#line default
                #endregion

                #region lines 1159 - 1161
                // The first external declaration creates the translation unit, whose span is that
                // first declaration only; later appends in case 293 do not widen it.
                case 292:
				#line 2370 "Parser.gppg"
                {
                yyval.fileNode = new TranslationUnitNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]);
                yyval.fileNode.Children.Add(value_stack.array[value_stack.top - 1].externalDeclarationNode);
				// Set here as well, so a source with a single external declaration still leaves a
				// result.
				Result = yyval.fileNode; }
                break;
				#line default
                #endregion
                #region lines 1160 - 1162
                // Appends to the same node and assigns Result again, which keeps pointing at that
                // one node.
                case 293:
				#line 2379 "Parser.gppg"
                { value_stack.array[value_stack.top - 2].fileNode.Children.Add(value_stack.array[value_stack.top - 1].externalDeclarationNode);
	                yyval.fileNode = value_stack.array[value_stack.top - 2].fileNode;
                    Result = yyval.fileNode;
                }
                break;
				#line default
                #endregion
                #region lines 1163 - 1166
                // A function definition is registered here, after the whole definition, body
                // included, has been reduced.
                case 294:
				#line 2389 "Parser.gppg"
                {
                    yyval.externalDeclarationNode = value_stack.array[value_stack.top - 1].functionDefinitionNode;
                    AddSymbols(SymbolConverter.Convert(value_stack.array[value_stack.top - 1].functionDefinitionNode)); }
                break;
				#line default
                #endregion
                #region lines 1167 - 1170
                // File-level declaration used directly as an external declaration, with no
                // wrapping statement node as in case 255, and registered at this point.
                case 295:
				#line 2398 "Parser.gppg"
                {
                    yyval.externalDeclarationNode = value_stack.array[value_stack.top - 1].declarationNode;
                    AddSymbols(SymbolConverter.Convert(value_stack.array[value_stack.top - 1].declarationNode));
                }
                break;
				#line default
                #endregion
            } // switch
        } // DoAction
    } // class Parser
} // namespace
