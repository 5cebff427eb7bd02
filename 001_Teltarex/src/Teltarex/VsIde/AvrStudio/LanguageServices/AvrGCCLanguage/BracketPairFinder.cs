/*
 * BracketPairType lists four bracket kinds, and FromChar maps either character of a pair to its
 * kind, or null. BracketPairFinder pairs one kind in a string using a stack of open positions:
 * each closing character pairs with the most recent unmatched opening one. BracketPairs stores
 * each pair in both directions, so FindPartnerIndex works from either end and returns null for an
 * unpaired index. Closing characters with no opener are ignored, and openers left on the stack
 * stay unpaired. Brackets inside strings or comments are counted like any others.
 */
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// A kind of bracket: its opening and closing character.
    /// </summary>
    public class BracketPairType
    {
        /// <summary>
        /// '&lt;' and '&gt;' are included, so comparison operators are also treated as brackets.
        /// </summary>
        private static readonly BracketPairType[] Types =
        {
            new BracketPairType('(', ')'), new BracketPairType('[', ']'), new BracketPairType('{', '}'), new BracketPairType('<', '>')
        };

        private BracketPairType(char open, char close)
        {
            Open = open;
            Close = close;
        }

        public char Open { get; private set; }

        public char Close { get; private set; }

        public static bool IsCharAValidBracketType(char ch)
        {
            // True for any of the eight listed characters, opening or closing.
            return FromChar(ch) != null;
        }

        public static BracketPairType FromChar(char ch)
        {
            foreach (var type in Types)
            {
                if (type.Open == ch || type.Close == ch)
                {
                    return type;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Pairs the brackets of one kind in a text, innermost first.
    /// </summary>
    public class BracketPairFinder
    {
        private readonly BracketPairType type;

        public BracketPairFinder(BracketPairType type)
        {
            this.type = type;
        }

        /// <summary>
        /// For "(a(b))", the closer at 4 pops 2 and the closer at 5 pops 0, giving 2↔4 and 0↔5.
        /// </summary>
        public BracketPairs FindPairs(string text)
        {
            var pairs = new BracketPairs();
            var open = new Stack<int>();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == type.Open)
                {
                    open.Push(i);
                }
                else if (text[i] == type.Close && open.Count > 0)
                {
                    int start = open.Pop();
                    pairs.Partners[start] = i;
                    pairs.Partners[i] = start;
                }
            }
            return pairs;
        }
    }

    public class BracketPairs
    {
        internal readonly Dictionary<int, int> Partners = new Dictionary<int, int>();

        public int? FindPartnerIndex(int index)
        {
            int partner;
            // Null when the index holds no paired bracket.
            return Partners.TryGetValue(index, out partner) ? partner : (int?)null;
        }
    }
}
