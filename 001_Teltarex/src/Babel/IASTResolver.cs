/*
 * Looks up completions, members, quick-info text and method signatures at a line and column,
 * taking the parse result as an untyped object.
 */
namespace Babel
{
  using System;
  using System.Collections.Generic;
  using Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage;

  interface IASTResolver
  {
    IList<AvrGccDeclaration> FindCompletions(Object result, int line, int col);
    IList<AvrGccDeclaration> FindMembers(Object result, int line, int col);
    string FindQuickInfo(Object result, int line, int col);
    IList<Method> FindMethods(Object result, int line, int col, String name);
  }
}
