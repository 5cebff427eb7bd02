/*
 * Abstract hook that WhenHitMessageParser calls to turn when-hit keywords and brace expressions
 * into text.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint.WhenHit
{
  public abstract class WhenHitMessageResolverBase
  {
    /// <summary>
    /// These constants must match the parser's reserved list and both of its regex alternations, so
    /// a new keyword needs all of them updated.
    /// </summary>
    public const string KeywordAddress = "$ADDRESS";
    public const string KeywordCaller = "$CALLER";
    public const string KeywordCallstack = "$CALLSTACK";
    public const string KeywordFunction = "$FUNCTION";
    public const string KeywordPid = "$PID";
    public const string KeywordPname = "$PNAME";
    public const string KeywordTid = "$TID";
    public const string KeywordTname = "$TNAME";
    public const string KeywordCurrentDate = "$DATE";
    public const string KeywordCurrentTime = "$TIME";

    public abstract string ResolveKeyWord(string keyword);

    public abstract string ResolveExpression(string expression);
  }
}
