// Stand-in for the parser runtime's table entries (outside code, not served by any registry):
// the generated parsers' states and rules, handed on to the served GPPG runtime's State and Rule.
namespace Babel.ParserGenerator
{
    public class State : StarodubOleg.GPPG.Runtime.State
    {
        public State(int[] actions, int[] goToList) : base(actions, goToList) { }
        public State(int[] actions) : base(actions) { }
        public State(int defaultAction) : base(defaultAction) { }
        public State(int defaultAction, int[] goToList) : base(defaultAction, goToList) { }
    }

    public class Rule : StarodubOleg.GPPG.Runtime.Rule
    {
        internal readonly int Length;

        public Rule(int left, int[] right) : base(left, right)
        {
            Length = right.Length;
        }
    }
}
