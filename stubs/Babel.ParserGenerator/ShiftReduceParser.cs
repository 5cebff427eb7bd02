// Stand-in for the parser runtime's shift-reduce engine (outside code, not served by any registry):
// the generated parsers fill states, rules and special tokens in Initialize and build their values in
// DoAction; the parse itself is handed on to the served GPPG runtime's ShiftReduceParser.
using System.Linq;
using System.Reflection;
using Gppg = StarodubOleg.GPPG.Runtime;

namespace Babel.ParserGenerator
{
    /// <summary>
    /// A generated parser's location as the served runtime carries it; merging calls the
    /// location type's own Merge(TSpan).
    /// </summary>
    public sealed class SpanBox<TSpan> : Gppg.IMerge<SpanBox<TSpan>>
    {
        private static readonly MethodInfo merge = typeof(TSpan).GetMethod("Merge", new[] { typeof(TSpan) });

        internal TSpan Span;

        public SpanBox<TSpan> Merge(SpanBox<TSpan> last)
        {
            if (last == null || last.Span == null)
                return this;
            if (Span == null || merge == null)
                return last;
            return new SpanBox<TSpan> { Span = (TSpan)merge.Invoke(Span, new object[] { last.Span }) };
        }
    }

    internal sealed class ScannerBox<TValue, TSpan> : Gppg.AbstractScanner<TValue, SpanBox<TSpan>>
    {
        internal AScanner<TValue, TSpan> Scanner;

        public override int yylex()
        {
            int token = Scanner.yylex();
            yylval = Scanner.yylval;
            return token;
        }

        public override SpanBox<TSpan> yylloc
        {
            get { return new SpanBox<TSpan> { Span = Scanner.yylloc }; }
            set { Scanner.yylloc = value == null ? default(TSpan) : value.Span; }
        }

        public override void yyerror(string format, params object[] args)
        {
            Scanner.yyerror(format, args);
        }
    }

    /// <summary>
    /// The slice of the parse stack that the rule being reduced sees: its symbols sit at
    /// array[top - n] .. array[top - 1].
    /// </summary>
    public class ParserStack<T>
    {
        public T[] array = new T[16];
        public int top;

        internal void Load(int count, System.Func<int, T> item)
        {
            if (array.Length < count)
                array = new T[count * 2];
            for (int i = 0; i < count; i++)
                array[i] = item(i);
            top = count;
        }
    }

    public abstract class ShiftReduceParserBase<TValue, TSpan> : Gppg.ShiftReduceParser<TValue, SpanBox<TSpan>>
    {
        protected ShiftReduceParserBase() : base(null) { }

        protected sealed override void Initialize() { InitializeTables(); }

        protected sealed override void DoAction(int action) { RunAction(action); }

        internal abstract void InitializeTables();

        internal abstract void RunAction(int action);
    }

    public abstract class ShiftReduceParser<TValue, TSpan> : ShiftReduceParserBase<TValue, TSpan>
    {
        protected int errToken;
        protected int eofToken;
        protected State[] states;
        protected Rule[] rules;
        protected string[] nonTerminals;

        protected ParserStack<TValue> value_stack = new ParserStack<TValue>();
        protected ParserStack<TSpan> location_stack = new ParserStack<TSpan>();

        private AScanner<TValue, TSpan> source;

        /// <summary>
        /// The scanner whose tokens Parse reads.
        /// </summary>
        public AScanner<TValue, TSpan> scanner
        {
            get { return source; }
            set
            {
                source = value;
                Scanner = new ScannerBox<TValue, TSpan> { Scanner = value };
            }
        }

        /// <summary>
        /// The value of the left-hand side of the rule being reduced.
        /// </summary>
        protected ref TValue yyval => ref CurrentSemanticValue;

        protected new abstract void Initialize();

        protected new abstract void DoAction(int action);

        protected void AddState(int number, State state)
        {
            state.number = number;
            states[number] = state;
        }

        internal sealed override void InitializeTables()
        {
            Initialize();
            InitStates(states);
            InitRules(rules);
            InitSpecialTokens(errToken, eofToken);
            // Nonterminal n is named by nonTerminals[n]; the served runtime counts from n = 1 at index 0.
            InitNonTerminals(nonTerminals.Skip(1).ToArray());
        }

        internal sealed override void RunAction(int action)
        {
            int length = rules[action].Length;
            var values = ValueStack;
            var locations = LocationStack;
            value_stack.Load(length, i => values[values.Depth - length + i]);
            location_stack.Load(length, i =>
            {
                var box = locations[locations.Depth - length + i];
                return box == null ? default(TSpan) : box.Span;
            });
            DoAction(action);
        }
    }
}
