/*
 * Expands a when-hit message in two passes. ParseMessage scans it with a regex for $ keywords,
 * escaped braces and {expression} blocks, and builds an ordered list of (matched text,
 * replacement) pairs through the resolver. ReplaceToken then substitutes those pairs into the
 * message in match order. Keywords inside braces are replaced within the expression before the
 * expression is passed to ResolveExpression. Escaped \{ and \} become literal braces without any
 * resolution.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint.WhenHit
{
  public class WhenHitMessageParser
  {
    private readonly WhenHitMessageResolverBase _whenHitMessageResolver;

    /// <summary>
    /// Initializes a new instance of the <see cref="WhenHitMessageParser"/> class
    /// </summary>
    /// <param name="whenHitMessageResolver">Resolution method for unresolved WhenHit message keywords</param>
    public WhenHitMessageParser(WhenHitMessageResolverBase whenHitMessageResolver)
    {
      _whenHitMessageResolver = whenHitMessageResolver;
    }

    /// <summary>
    /// Gets the resolved message from the WhenHit message
    /// </summary>
    /// <param name="inputMessage">The WhenHit message, with unresolved keywords</param>
    /// <returns>The resolved WhenHit message</returns>
    public string GetResolvedMessage(string inputMessage)
    {
      // This collapses two backslashes into one, so a typed \\{ becomes \{ and is then treated as
      // an escaped brace.
      inputMessage = Regex.Replace(inputMessage, @"\\\\", @"\");
      // Each token is replaced at its first occurrence after the previous token, in match order.
      ReplaceToken(ref inputMessage, ParseMessage(inputMessage));

      return inputMessage;
    }

    /// <summary>
    /// IsKeyWord needs an exact, case-sensitive match against this list, which mirrors the regex
    /// alternations below.
    /// </summary>
    private readonly IList<string> _reservedKeyWords = new List<string> 
    {
      WhenHitMessageResolverBase.KeywordAddress,
      WhenHitMessageResolverBase.KeywordCaller,
      WhenHitMessageResolverBase.KeywordCallstack,
      WhenHitMessageResolverBase.KeywordFunction,
      WhenHitMessageResolverBase.KeywordPid,
      WhenHitMessageResolverBase.KeywordPname,
      WhenHitMessageResolverBase.KeywordTid,
      WhenHitMessageResolverBase.KeywordTname,
      WhenHitMessageResolverBase.KeywordCurrentDate,
      WhenHitMessageResolverBase.KeywordCurrentTime,
    };

    private IEnumerable<Tuple<string, string>> ParseMessage(string inputExpression)
    {
      var resultKeywordTokenList = new List<Tuple<string, string>>();
      if (string.IsNullOrEmpty(inputExpression))
      {
        return resultKeywordTokenList;
      }

      // At each position the alternatives are tried in order. The lazy .*? ends a block at the
      // first closing brace, so '{a{b}c}' yields the block '{a{b}'. An unmatched '{' produces no
      // match and stays as typed.
      const string regExPattern = @"(\$(ADDRESS|CALLER|CALLSTACK|FUNCTION|PID|PNAME|TID|TNAME|DATE|TIME))|\\{|\\}|\{(.*?)}";

      foreach (Match match in Regex.Matches(inputExpression, regExPattern))
      {
        string expression;
        string outputString;
        if (IsEscapeCharacter(match.Value, out outputString))
        {
          resultKeywordTokenList.Add(new Tuple<string, string>(match.Value, outputString));
        }
        else if (IsKeyWord(match.Value))
        {
          // If the resolver returns null, ReplaceToken leaves the keyword text as it is.
          resultKeywordTokenList.Add(new Tuple<string, string>(match.Value, _whenHitMessageResolver.ResolveKeyWord(match.Value)));
        }
        else if (IsEnclosedInCurlyBraces(match.Value, out expression))
        {
          const string innerRegExpPattern = @"(\$(ADDRESS|CALLER|CALLSTACK|FUNCTION|PID|PNAME|TID|TNAME|DATE|TIME))";

          MatchCollection innerMatchCollection = Regex.Matches(expression, innerRegExpPattern);
          // Example: '{x + $PID}' with $PID resolving to 7 sends 'x + 7' to ResolveExpression. The
          // stored token stays '{x + $PID}' so that it is found in the unchanged message.
          if (innerMatchCollection.Count == 0)
          {
            resultKeywordTokenList.Add(new Tuple<string,string>(match.Value, _whenHitMessageResolver.ResolveExpression(expression)));
          }
          else
          {
            List<Tuple<string, string>> keyWordParseList = innerMatchCollection.Cast<Match>().Select(
              keyWord => new Tuple<string, string>(keyWord.Value, _whenHitMessageResolver.ResolveKeyWord(keyWord.Value))).ToList();
            
            ReplaceToken(ref expression, keyWordParseList);
            resultKeywordTokenList.Add(new Tuple<string, string>(match.Value, _whenHitMessageResolver.ResolveExpression(expression)));
          }
        }
      }

      return resultKeywordTokenList;
    }

    private bool IsKeyWord(string input)
    {
      if (_reservedKeyWords.Contains(input))
      {
        return true;
      }

      return false;
    }

    private bool IsEnclosedInCurlyBraces(string input, out string expression)
    {
      expression = input;
      if (string.IsNullOrEmpty(input) || !input.StartsWith("{") || !input.EndsWith("}"))
      {
        return false;
      }

      // This drops the first and last characters, so '{}' yields an empty expression.
      expression = expression.Substring(1, input.Length - 2);

      return true;
    }

    private void ReplaceToken(ref string input, IEnumerable<Tuple<string, string>> replacementList)
    {
      // Searching resumes from position, so a repeated token maps to successive occurrences
      // instead of always to the first one.
      int position = 0;
      foreach (Tuple<string, string> tuple in replacementList)
      {
        // Escaped so that $ and { in the token match literally.
        var reg = new Regex(Regex.Escape(tuple.Item1));
        Match match = reg.Match(input, position);
        // A token that is not found leaves position unchanged.
        if (!match.Success)
        {
          continue;
        }

        int lengthBefore = input.Length;
        if (tuple.Item2 != null)
        {
          // The count of 1 replaces only the first occurrence after the previous token.
          input = reg.Replace(input, tuple.Item2, 1, position);
        }

        // Example: in 'a $PID b $PID' the first $PID matches at index 2 with length 4. Replacing
        // it with '12' shortens the string by 2, so position = 2 + 4 - 2 = 4, and the second $PID
        // is then found at index 7.
        position = match.Index + match.Length + input.Length - lengthBefore;
      }
    }

    /// <summary>
    /// Only the exact strings \{ and \} count as escapes; output is empty otherwise.
    /// </summary>
    private bool IsEscapeCharacter(string input, out string output)
    {
      output = string.Empty;
      if (string.IsNullOrEmpty(input))
      {
        return false;
      }

      if (input.Equals(@"\{"))
      {
        output = "{";
        return true;
      }

      if (input.Equals(@"\}"))
      {
        output = "}";
        return true;
      }

      return false;
    }
  }
}
