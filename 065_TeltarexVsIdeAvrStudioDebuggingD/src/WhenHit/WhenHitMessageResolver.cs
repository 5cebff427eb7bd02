/*
 * Fills in the keywords and expressions of a when-hit message for one breakpoint hit. Date, time
 * and the program counter need no thread. Every other keyword asks the hit's thread, its program
 * and process, or its stack frames through the debugger interop interfaces, and gives null when a
 * call returns a nonzero result. Expressions are evaluated on the current target through
 * ExpressionUtils, as are the program counter and any address.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint.WhenHit
{
  /// <summary>
  /// Resolves the keywords from the thread that hit the breakpoint and the expressions on the current target.
  /// </summary>
  public class WhenHitMessageResolver : WhenHitMessageResolverBase
  {
    private readonly IDebugThread2 _thread;

    /// <summary>
    /// The thread may be null; then only the date, time and address keywords resolve, and all the
    /// others give null.
    /// </summary>
    public WhenHitMessageResolver(IDebugThread2 thread)
    {
      _thread = thread;
    }

    public override string ResolveKeyWord(string keyword)
    {
      switch (keyword)
      {
        case KeywordCurrentDate:
          return DateTime.Now.ToString("d", CultureInfo.CurrentCulture);
        case KeywordCurrentTime:
          return DateTime.Now.ToString("T", CultureInfo.CurrentCulture);
        case KeywordAddress:
          // The program counter is read by evaluating "$pc" and shown as "0x" with at least 8
          // upper-case hex digits.
          return HelperUtils.GetHexString(ExpressionUtils.Evaluate("$pc"), 8);
      }
      // From here on every keyword needs the thread, and a keyword matched by neither switch also
      // falls through to null.
      if (_thread == null)
      {
        return null;
      }
      switch (keyword)
      {
        case KeywordTid:
          uint tid;
          // A nonzero result from the interop call means failure, so null is returned rather than
          // an unset id.
          return _thread.GetThreadId(out tid) == 0 ? tid.ToString(CultureInfo.InvariantCulture) : null;
        case KeywordTname:
          string tname;
          return _thread.GetName(out tname) == 0 ? tname : null;
        // Both process keywords walk from the thread to its program and then to its process; if
        // either step fails, the result is null.
        case KeywordPid:
        case KeywordPname:
          IDebugProgram2 program;
          IDebugProcess2 process;
          if (_thread.GetProgram(out program) != 0 || program.GetProcess(out process) != 0)
            return null;
          if (keyword == KeywordPname)
          {
            string pname;
            return process.GetName(enum_GETNAME_TYPE.GN_NAME, out pname) == 0 ? pname : null;
          }
          // GetPhysicalProcessId fills a one-element array, and its process id is printed as a
          // decimal number.
          var pid = new AD_PROCESS_ID[1];
          return process.GetPhysicalProcessId(pid) == 0 ? pid[0].dwProcessId.ToString(CultureInfo.InvariantCulture) : null;
        // All three keywords share one frame walk: frames[0] is taken as the function and
        // frames[1] as its caller. With frames ["f", "main"], the keywords give "f", "main" and
        // "f" and "main" on separate lines.
        case KeywordFunction:
        case KeywordCaller:
        case KeywordCallstack:
          List<string> frames = GetFrames();
          if (keyword == KeywordFunction)
            return frames.Count > 0 ? frames[0] : Resources.FunctionNameNotAvailable;
          if (keyword == KeywordCaller)
            return frames.Count > 1 ? frames[1] : Resources.NoCallerAvailable;
          return frames.Count > 0 ? string.Join(Environment.NewLine, frames) : Resources.NoCallstackInfoAvailable;
      }
      return null;
    }

    public override string ResolveExpression(string expression)
    {
      return ExpressionUtils.Evaluate(expression).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Requests only function names, formatted in radix 10. A failed request or a null enumerator
    /// gives an empty list, which the callers turn into their "not available" texts.
    /// </summary>
    private List<string> GetFrames()
    {
      var frames = new List<string>();
      IEnumDebugFrameInfo2 frameEnum;
      if (_thread.EnumFrameInfo(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME, 10, out frameEnum) != 0 || frameEnum == null)
        return frames;
      var info = new FRAMEINFO[1];
      uint fetched = 0;
      // Frames are fetched one at a time, and the loop stops at the first failed or empty fetch.
      while (frameEnum.Next(1, info, ref fetched) == 0 && fetched == 1)
      {
        frames.Add(info[0].m_bstrFuncName);
      }
      return frames;
    }
  }
}
