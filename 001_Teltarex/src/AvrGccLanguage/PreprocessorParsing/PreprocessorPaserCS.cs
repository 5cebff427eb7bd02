/*
 * A table-driven shift-reduce parser for preprocessor structure, built on the Babel
 * ShiftReduceParser base, turns a token stream into a tree of PP nodes rooted at a PPFileNode.
 * Initialize loads the state, rule and nonterminal tables. The base class then drives shifts and
 * reductions and calls DoAction with the number of each rule it reduces. DoAction reads the
 * right-hand side from value_stack and location_stack and writes yyval, so lists and nodes are
 * assembled bottom-up until the top rule stores the root in FileNode. ScanBase is the abstract
 * scanner base whose EolState forwards to a start-condition property each scanner must supply.
 */
using Babel.ParserGenerator;
using System;
using System.Collections.Generic;
using Teltarex.AvrGCCLanguage.PreprocessorAST;

namespace AvrGccLanguage.PreprocessorParsing
{
    public class PreprocessorParser : ShiftReduceParser<ValueType, LexLocation>
    {
        /// <summary>
        /// Holds null until DoAction runs case 2 or case 3, the two pre_processing_file rules, so
        /// it is only meaningful after the whole input has reduced.
        /// </summary>
        public PPFileNode FileNode { get; private set; }

        public PreprocessorParser()
        { }

        protected override void Initialize()
        {
            // Rule 1 requires terminal 37 after pre_processing_file, and state 1 shifts it, so
            // eofToken must match the scanner's end-of-input token.
            this.errToken = 36;
            this.eofToken = 37;
            // In each State, the first array holds (terminal, action) pairs: a positive action
            // shifts to that state and a negative one reduces by that rule number. The second
            // array holds (nonterminal, next state) gotos. A State built from one number reduces
            // by that rule whatever the lookahead is. The count 68 matches states 0 through 67.
            this.states = new State[68];
            // On terminal 37 with nothing read, state 0 reduces by rule 3, so an empty input still
            // produces a PPFileNode. Any other input goes to a group instead, which rule 2 turns
            // into the file.
            this.AddState(0, new State(new int[]{39,17,40,22,41,26,45,31,38,36,46,40,47,43,52,46,48,49,35,52,36,55,54,58,37,-3},new int[]{-1,1,-8,3,-2,21,-3,5,-4,6,-13,30,-12,54,-14,57}));
            this.AddState(1, new State(new int[]{37,2}));
            // Its default reduction by rule 1 ($accept) ends the parse once the end token has been
            // shifted in state 1.
            this.AddState(2, new State(-1));
            this.AddState(3, new State(new int[]{39,17,40,22,41,26,45,31,38,36,46,40,47,43,52,46,48,49,35,52,36,55,54,58,37,-2},new int[]{-2,4,-3,5,-4,6,-13,30,-12,54,-14,57}));
            this.AddState(4, new State(-5));
            this.AddState(5, new State(-8));
            // After an if_group, terminal 42 starts an elif_group (state 63), while 43 or 44
            // reduce by rule 17, giving an empty elif_groups_opt.
            this.AddState(6, new State(new int[]{42,63,43,-17,44,-17},new int[]{-11,7,-10,61,-5,67}));
            this.AddState(7, new State(new int[]{43,13,44,-22},new int[]{-7,8,-6,12}));
            this.AddState(8, new State(new int[]{44,10},new int[]{-16,9}));
            this.AddState(9, new State(-12));
            // Shifting 49 gives rule 24, and any listed lookahead reduces by rule 25, so
            // endif_line is accepted with or without a trailing 49.
            this.AddState(10, new State(new int[]{49,11,39,-25,40,-25,41,-25,45,-25,38,-25,46,-25,47,-25,52,-25,48,-25,35,-25,36,-25,54,-25,37,-25,44,-25,42,-25,43,-25}));
            this.AddState(11, new State(-24));
            this.AddState(12, new State(-21));
            this.AddState(13, new State(new int[]{49,14}));
            this.AddState(14, new State(new int[]{39,17,40,22,41,26,45,31,38,36,46,40,47,43,52,46,48,49,35,52,36,55,54,58,44,-7},new int[]{-9,15,-8,16,-2,21,-3,5,-4,6,-13,30,-12,54,-14,57}));
            this.AddState(15, new State(-23));
            this.AddState(16, new State(new int[]{39,17,40,22,41,26,45,31,38,36,46,40,47,43,52,46,48,49,35,52,36,55,54,58,44,-6,42,-6,43,-6},new int[]{-2,4,-3,5,-4,6,-13,30,-12,54,-14,57}));
            this.AddState(17, new State(new int[]{36,18}));
            this.AddState(18, new State(new int[]{49,19}));
            this.AddState(19, new State(new int[]{39,17,40,22,41,26,45,31,38,36,46,40,47,43,52,46,48,49,35,52,36,55,54,58,42,-7,43,-7,44,-7},new int[]{-9,20,-8,16,-2,21,-3,5,-4,6,-13,30,-12,54,-14,57}));
            this.AddState(20, new State(-13));
            this.AddState(21, new State(-4));
            this.AddState(22, new State(new int[]{53,23}));
            this.AddState(23, new State(new int[]{49,24}));
            this.AddState(24, new State(new int[]{39,17,40,22,41,26,45,31,38,36,46,40,47,43,52,46,48,49,35,52,36,55,54,58,42,-7,43,-7,44,-7},new int[]{-9,25,-8,16,-2,21,-3,5,-4,6,-13,30,-12,54,-14,57}));
            this.AddState(25, new State(-14));
            this.AddState(26, new State(new int[]{53,27}));
            this.AddState(27, new State(new int[]{49,28}));
            this.AddState(28, new State(new int[]{39,17,40,22,41,26,45,31,38,36,46,40,47,43,52,46,48,49,35,52,36,55,54,58,42,-7,43,-7,44,-7},new int[]{-9,29,-8,16,-2,21,-3,5,-4,6,-13,30,-12,54,-14,57}));
            this.AddState(29, new State(-15));
            this.AddState(30, new State(-9));
            this.AddState(31, new State(new int[]{50,32,36,34}));
            this.AddState(32, new State(new int[]{49,33}));
            this.AddState(33, new State(-26));
            this.AddState(34, new State(new int[]{49,35}));
            this.AddState(35, new State(-27));
            this.AddState(36, new State(new int[]{53,37}));
            this.AddState(37, new State(new int[]{36,38}));
            this.AddState(38, new State(new int[]{49,39}));
            this.AddState(39, new State(-28));
            this.AddState(40, new State(new int[]{53,41}));
            this.AddState(41, new State(new int[]{49,42}));
            this.AddState(42, new State(-29));
            this.AddState(43, new State(new int[]{36,44}));
            this.AddState(44, new State(new int[]{49,45}));
            this.AddState(45, new State(-30));
            this.AddState(46, new State(new int[]{36,47}));
            this.AddState(47, new State(new int[]{49,48}));
            this.AddState(48, new State(-31));
            this.AddState(49, new State(new int[]{36,50}));
            this.AddState(50, new State(new int[]{49,51}));
            this.AddState(51, new State(-32));
            this.AddState(52, new State(new int[]{49,53}));
            this.AddState(53, new State(-33));
            this.AddState(54, new State(-10));
            this.AddState(55, new State(new int[]{49,56}));
            this.AddState(56, new State(-34));
            this.AddState(57, new State(-11));
            this.AddState(58, new State(new int[]{36,59}));
            this.AddState(59, new State(new int[]{49,60}));
            this.AddState(60, new State(-35));
            this.AddState(61, new State(new int[]{42,63,43,-16,44,-16},new int[]{-5,62}));
            this.AddState(62, new State(-19));
            this.AddState(63, new State(new int[]{36,64}));
            this.AddState(64, new State(new int[]{49,65}));
            this.AddState(65, new State(new int[]{39,17,40,22,41,26,45,31,38,36,46,40,47,43,52,46,48,49,35,52,36,55,54,58,42,-7,43,-7,44,-7},new int[]{-9,66,-8,16,-2,21,-3,5,-4,6,-13,30,-12,54,-14,57}));
            this.AddState(66, new State(-20));
            this.AddState(67, new State(-18));

            // Each Rule pairs a left-hand nonterminal with its right-hand symbols. Index 0 is
            // never filled because rule numbers start at 1, matching the negative reduce actions
            // in the state table.
            this.rules = new Rule[36];
            this.rules[1] = new Rule(-15, new int[]{-1,37});
            this.rules[2] = new Rule(-1, new int[]{-8});
            this.rules[3] = new Rule(-1, new int[]{});
            this.rules[4] = new Rule(-8, new int[]{-2});
            this.rules[5] = new Rule(-8, new int[]{-8,-2});
            this.rules[6] = new Rule(-9, new int[]{-8});
            this.rules[7] = new Rule(-9, new int[]{});
            this.rules[8] = new Rule(-2, new int[]{-3});
            this.rules[9] = new Rule(-2, new int[]{-13});
            this.rules[10] = new Rule(-2, new int[]{-12});
            this.rules[11] = new Rule(-2, new int[]{-14});
            this.rules[12] = new Rule(-3, new int[]{-4,-11,-7,-16});
            this.rules[13] = new Rule(-4, new int[]{39,36,49,-9});
            this.rules[14] = new Rule(-4, new int[]{40,53,49,-9});
            this.rules[15] = new Rule(-4, new int[]{41,53,49,-9});
            this.rules[16] = new Rule(-11, new int[]{-10});
            this.rules[17] = new Rule(-11, new int[]{});
            this.rules[18] = new Rule(-10, new int[]{-5});
            this.rules[19] = new Rule(-10, new int[]{-10,-5});
            this.rules[20] = new Rule(-5, new int[]{42,36,49,-9});
            this.rules[21] = new Rule(-7, new int[]{-6});
            this.rules[22] = new Rule(-7, new int[]{});
            this.rules[23] = new Rule(-6, new int[]{43,49,-9});
            this.rules[24] = new Rule(-16, new int[]{44,49});
            this.rules[25] = new Rule(-16, new int[]{44});
            this.rules[26] = new Rule(-13, new int[]{45,50,49});
            this.rules[27] = new Rule(-13, new int[]{45,36,49});
            this.rules[28] = new Rule(-13, new int[]{38,53,36,49});
            this.rules[29] = new Rule(-13, new int[]{46,53,49});
            this.rules[30] = new Rule(-13, new int[]{47,36,49});
            this.rules[31] = new Rule(-13, new int[]{52,36,49});
            this.rules[32] = new Rule(-13, new int[]{48,36,49});
            this.rules[33] = new Rule(-13, new int[]{35,49});
            this.rules[34] = new Rule(-12, new int[]{36,49});
            this.rules[35] = new Rule(-14, new int[]{54,36,49});
            // Indexed by the negated nonterminal number: -1 is "pre_processing_file", -15 is
            // "$accept" and -16 is "endif_line". Slot 0 is empty because no nonterminal uses 0.
            this.nonTerminals = new string[] { "", "pre_processing_file", "group_part", "if_section", "if_group", "elif_group", "else_group", "else_group_opt", "group", "group_opt", "elif_groups", "elif_groups_opt", "text_line", "control_line", "non_directive", "$accept", "endif_line" };
        }

        protected override void DoAction(int action)
        {
            // For a rule with n right-hand symbols, array[top - n] is the first symbol and
            // array[top - 1] is the last. For example, rule 12 has four symbols, so top - 4 is the
            // if_group and top - 2 is the else_group_opt.
            switch (action)
            {
                case 2:
                    yyval.fileNode = new PPFileNode();
                    // The list built by cases 4 and 5 becomes the file's children directly,
                    // without a copy.
                    yyval.fileNode.Children = value_stack.array[value_stack.top - 1].generalNodes;
                    // This rule and the empty-file rule store the finished tree. FileNode is set
                    // once the whole file reduces.
                    this.FileNode = yyval.fileNode;
                    break;
                case 3:
                    // Children is not assigned here, unlike case 2, so an empty file's node
                    // carries whatever PPFileNode sets by itself.
                    yyval.fileNode = new PPFileNode();
                    this.FileNode = yyval.fileNode;
                    break;
                case 4:
                    // Starts a new list with the first group_part. Case 5 then extends this same
                    // list rather than building a new one.
                    yyval.generalNodes = new List<PPNode>() { value_stack.array[value_stack.top - 1].generalNode };
                    break;
                case 5:
                    // The left-recursive rule appends to the group's existing list and passes that
                    // same instance up. For parts a, b and c, rule 4 gives [a], then rule 5 adds b
                    // and c, leaving one list [a, b, c].
                    value_stack.array[value_stack.top - 2].generalNodes.Add(value_stack.array[value_stack.top - 1].generalNode);
                    yyval.generalNodes = value_stack.array[value_stack.top - 2].generalNodes;
                    break;
                case 8:
                    // An if_section arrives in the conditionNode slot and is moved into
                    // generalNode, so later list rules only read generalNode.
                    yyval.generalNode = value_stack.array[value_stack.top - 1].conditionNode;
                    break;
                case 9:
                    yyval.generalNode = value_stack.array[value_stack.top - 1].generalNode;
                    break;
                case 10:
                    // Rule 10 has one symbol, so the same location serves as both start and end.
                    // Text comes from the str of the text_line value, and case 34 leaves that
                    // value unassigned.
                    yyval.generalNode = new PPTextNode(location_stack.array[location_stack.top - 1], location_stack.array[location_stack.top - 1]) { Text = value_stack.array[value_stack.top - 1].str };
                    break;
                case 11:
                    yyval.generalNode = value_stack.array[value_stack.top - 1].generalNode;
                    break;
                case 12:
                    // The span runs from the if_group to the endif_line. The else-if list and else
                    // node come from optional rules whose empty forms (cases 17 and 22) assign
                    // nothing.
                    yyval.conditionNode = new PPConditionNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1]) { IfNode = value_stack.array[value_stack.top - 4].ifNode, ElseIfNodes = value_stack.array[value_stack.top - 3].elseOrElseIfNodes, ElseNode = value_stack.array[value_stack.top - 2].elseOrElseIfNode };
                    break;
                case 13:
                    // This form has no Identifier, unlike cases 14 and 15. Its three locations are
                    // the directive start, terminal 49 and the group_opt body.
                    yyval.ifNode = new PPIfNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1]) { Children = value_stack.array[value_stack.top - 1].generalNodes };
                    break;
                case 14:
                    // Identifier is the second right-hand symbol (top - 3 of four). Case 15 builds
                    // the node the same way for a different leading terminal.
                    yyval.ifNode = new PPIfNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1]) { Identifier = value_stack.array[value_stack.top - 3].str, Children = value_stack.array[value_stack.top - 1].generalNodes };
                    break;
                case 15:
                    yyval.ifNode = new PPIfNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1]) { Identifier = value_stack.array[value_stack.top - 3].str, Children = value_stack.array[value_stack.top - 1].generalNodes };
                    break;
                case 16:
                    yyval.elseOrElseIfNodes = value_stack.array[value_stack.top - 1].elseOrElseIfNodes;
                    break;
                // The empty alternative builds no list, so the if_section may receive an
                // ElseIfNodes value not created here.
                case 17:
                    break;
                case 18:
                    yyval.elseOrElseIfNodes = new List<PPElseOrElseIfNode>() { value_stack.array[value_stack.top - 1].elseOrElseIfNode };
                    break;
                case 19:
                    // Like case 5, this appends to the existing elif list in place and passes the
                    // same instance up.
                    value_stack.array[value_stack.top - 2].elseOrElseIfNodes.Add(value_stack.array[value_stack.top - 1].elseOrElseIfNode);
                    yyval.elseOrElseIfNodes = value_stack.array[value_stack.top - 2].elseOrElseIfNodes;
                    break;
                case 20:
                    // The span covers all four symbols, from terminal 42 through group_opt. The
                    // identifier at top - 3 is not stored on the node.
                    yyval.elseOrElseIfNode = new PPElseOrElseIfNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1]);
                    yyval.elseOrElseIfNode.Children = value_stack.array[value_stack.top - 1].generalNodes;
                    break;
                case 21:
                    yyval.elseOrElseIfNode = value_stack.array[value_stack.top - 1].elseOrElseIfNode;
                    break;
                case 22:
                    break;
                case 23:
                    // The else form has three symbols, so its span starts at top - 3, not top - 4
                    // as in case 20.
                    yyval.elseOrElseIfNode = new PPElseOrElseIfNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]);
                    yyval.elseOrElseIfNode.Children = value_stack.array[value_stack.top - 1].generalNodes;
                    break;
                // endif_line carries no value in either form (rules 24 and 25), and the if_section
                // uses only its location.
                case 24:
                    break;
                case 25:
                    break;
                case 26:
                    // With terminal 50 the header name is kept from its str. Case 27, with
                    // terminal 36 instead, builds a PPIncludeNode without HeaderName.
                    yyval.generalNode = new PPIncludeNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]) { HeaderName = value_stack.array[value_stack.top - 2].str };
                    break;
                case 27:
                    yyval.generalNode = new PPIncludeNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]);
                    break;
                case 28:
                    // Identifier comes from the second of four symbols (terminal 53). The third
                    // symbol is not stored.
                    yyval.generalNode = new PPDefineNode(location_stack.array[location_stack.top - 4], location_stack.array[location_stack.top - 1]) { Identifier = value_stack.array[value_stack.top - 3].str };
                    break;
                case 29:
                    yyval.generalNode = new PPUndefNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]) { Identifier = value_stack.array[value_stack.top - 2].str };
                    break;
                case 30:
                    yyval.generalNode = new PPLineNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]);
                    break;
                case 31:
                    yyval.generalNode = new PPErrorNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]);
                    break;
                case 32:
                    yyval.generalNode = new PPPragmaNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]);
                    break;
                case 33:
                    // This is the only two-symbol directive, so its span starts at top - 2.
                    yyval.generalNode = new PPNullDirectiveNode(location_stack.array[location_stack.top - 2], location_stack.array[location_stack.top - 1]);
                    break;
                case 34:
                    break;
                case 35:
                    // The span runs over three symbols, from terminal 54 through 49, and no text
                    // is stored.
                    yyval.generalNode = new PPNonDirectiveNode(location_stack.array[location_stack.top - 3], location_stack.array[location_stack.top - 1]);
                    break;
            }
        }

        protected override string TerminalToString(int terminal)
        {
            // A Tokens cast of a number with no named member prints as that number, so the two
            // strings match only for unnamed terminals. A named member prints its name instead.
            if (((Tokens)terminal).ToString() != terminal.ToString())
                return ((Tokens)terminal).ToString();
            // Unnamed terminals are treated as character codes and rendered by the base class's
            // CharToString.
            return CharToString((char)terminal);
        }
    }

    /// <summary>
    /// Ties the scanner to the same value and location types as PreprocessorParser, so the two can
    /// share stacks.
    /// </summary>
    public abstract class ScanBase : AScanner<ValueType, LexLocation>
    {
        public virtual int EolState
        {
            // EolState holds no state of its own. It reads and writes CurrentSc, and it is
            // virtual, so a subclass can change that mapping.
            get => this.CurrentSc;
            set => this.CurrentSc = value;
        }

        /// <summary>
        /// Each concrete scanner must supply the storage that EolState reads and writes.
        /// </summary>
        protected abstract int CurrentSc { get; set; }
    }
}
