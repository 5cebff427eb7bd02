/*
 * Provides the GCC language service for C and C++ sources: it picks a scanner by file extension,
 * creates the sources, view filters and authoring scopes the editor uses, and answers debugger,
 * breakpoint and F1 help queries. Locals-window proximity expressions come from scanning the text
 * near the caret for identifiers and keeping only those the current debug target resolves to
 * non-function symbols. Language preferences are created once and kept in step with user changes
 * through an event raised by GccLanguagePreferences. Code snippets are loaded once from the text
 * manager into a dictionary keyed by shortcut, which completion and snippet lookups share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Teltarex.AvrGCCLanguage;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Utilities;
using Teltarex.Utilities;
using Teltarex.VsIde.AvrStudio.LanguageServices;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// Forwards user preference changes to subscribers, but only when language preferences are
    /// present, so handlers can read langPrefs[0] without checking length.
    /// </summary>
    public class GccLanguagePreferences : LanguagePreferences
    {
        public delegate void ProcessChangedPreferenceDelegate(VIEWPREFERENCES2[] viewPrefs, FRAMEPREFERENCES2[] framePrefs,
                                                              LANGPREFERENCES2[] langPrefs, FONTCOLORPREFERENCES2[] fontColorPrefs);

        public event ProcessChangedPreferenceDelegate OnUserPreferencesChanged;

        public GccLanguagePreferences(System.IServiceProvider site, Guid langSvc, string name) : base(site, langSvc, name)
        {
        }

        public override int OnUserPreferencesChanged2(VIEWPREFERENCES2[] viewPrefs, FRAMEPREFERENCES2[] framePrefs,
                                                      LANGPREFERENCES2[] langPrefs, FONTCOLORPREFERENCES2[] fontColorPrefs)
        {
            // An empty or null language array means nothing relevant changed; the event is skipped
            // and the call still reports S_OK.
            if (langPrefs != null && langPrefs.Length > 0)
            {
                if (OnUserPreferencesChanged != null)
                {
                    OnUserPreferencesChanged(viewPrefs, framePrefs, langPrefs, fontColorPrefs);
                }
            }

            return VSConstants.S_OK;
        }
    }
}

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    /// <summary>
    /// guidMyLanguageService has the same value as the Guid attribute on AvrGccLanguageService, so
    /// the two must be changed together.
    /// </summary>
    static class GuidList
    {
        public static readonly Guid guidAvrGCCLanguageCmdSet = new Guid(guidAvrGCCLanguageCmdSetString);
        public const string guidAvrGCCLanguageCmdSetString = "44995006-970A-4279-97B8-6322B473354F";
        public const string guidAvrGCCLanguagePkgString = "2713C90C-7981-454a-AA3E-40EC5867C6FD";
        public const string guidMyLanguageService = "BC47FA77-B642-4aba-ABBF-8012C3FDD096";
    }
}

namespace Teltarex.VsIde.AvrStudio.LanguageServices.AvrGCCLanguage
{
    [ComVisible(true)]
    [Guid("BC47FA77-B642-4aba-ABBF-8012C3FDD096")]
    public class AvrGccLanguageService : Babel.BabelLanguageService, IVsLanguageContextProvider
    {
        /// <summary>
        /// Static, so every instance of the service reads the current device from the same
        /// ProjectInfo.
        /// </summary>
        private static readonly ProjectInfo ProjectInfo = new ProjectInfo();
        private GccLanguagePreferences preferences;

        /// <summary>
        /// Null until LoadSnippets first runs; afterwards it maps each snippet shortcut to its
        /// expansion.
        /// </summary>
        private IDictionary<string, VsExpansion> _expansionsDictionary;

        public AvrGccLanguageService()
        {
        }

        /// <summary>
        /// Serves a fixed list of strings through IVsEnumBSTR, using a single enumerator shared by
        /// Next, Skip and Reset.
        /// </summary>
        private class MyEnumBSTR : IVsEnumBSTR
        {
            IEnumerator<string> collectionEnumerator;
            List<string> collection = new List<string>();

            public MyEnumBSTR(IEnumerable<string> collection)
            {
                // Copying into a list evaluates a deferred LINQ query once, here, so later
                // enumeration does not query the debug target again.
                this.collection = new List<string>(collection);
            }

            public int Clone(out IVsEnumBSTR ppEnum)
            {
                ppEnum = null;
                return VSConstants.S_OK;
            }

            public int GetCount(out uint pceltCount)
            {
                pceltCount = (uint)collection.Count;
                return VSConstants.S_OK;
            }

            public int Next(uint celt, string[] rgelt, out uint pceltFetched)
            {
                pceltFetched = 0;
                // The enumerator is created on the first Next call, so successive calls continue
                // where the last one stopped.
                if (collectionEnumerator == null)
                {
                    collectionEnumerator = collection.GetEnumerator();
                }

                // If fewer than celt items remain, the loop stops early; for example, celt 3 with
                // 2 items left fills two slots and the method returns S_FALSE.
                for (int i = 0; i < celt; i++)
                {
                    if (!collectionEnumerator.MoveNext())
                    {
                        break;
                    }

                    rgelt[i] = collectionEnumerator.Current;
                    pceltFetched++;
                }

                // pceltFetched reports the number of items actually filled.
                return pceltFetched == celt ? VSConstants.S_OK : VSConstants.S_FALSE;
            }

            public int Reset()
            {
                collectionEnumerator.Reset();
                return VSConstants.S_OK;
            }

            public int Skip(uint celt)
            {
                // Advances the same enumerator as Next, so skipped items are not returned later;
                // running past the end is not an error.
                for (int i = 0; i < celt; i++)
                {
                    if (!collectionEnumerator.MoveNext())
                    {
                        break;
                    }
                }

                return VSConstants.S_OK;
            }
        }

        // adding proximity expression to be shown in locals window
        // by default locals will show only localized variables and its members
        public override int GetProximityExpressions(IVsTextBuffer buffer, int line, int col, int cLines, out IVsEnumBSTR ppEnum)
        {
            ppEnum = null;
            IEnumerable<string> identifiers = GetIdentifiersInRange(buffer, line - 1, line, col);

            // S_FALSE with a null enumerator tells the debugger there are no extra expressions to
            // show.
            if (!identifiers.Any())
            {
                return VSConstants.S_FALSE;
            }

            IEnumerable<string> validIdentifiers = GetValidIdentifiers(identifiers);
            ppEnum = new MyEnumBSTR(validIdentifiers);

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Returns identifiers the current debug target can resolve, excluding symbols whose name
        /// contains "function"; with no target service or no target the result is empty.
        /// </summary>
        private static IEnumerable<string> GetValidIdentifiers(IEnumerable<string> identifiers)
        {
            List<string> strings = new List<string>();
            var service = ATServiceProvider.GetService<STargetService, ITargetService>();

            if (service != null)
            {
                DebugTarget target = service.GetCurrentTarget();
                if (target != null)
                {
                    strings.AddRange(identifiers.Select(identifier => new { identifier, symbolinfo= target.GetSymbolInfo(identifier) }).Where(a=>a.symbolinfo!=null).Where(a => !a.symbolinfo.Name.Contains("function")).Select(a=>a.identifier));
                }
            }

            // Sorting before Distinct yields an alphabetical list without duplicates, since the
            // scan can return the same identifier several times.
            strings.Sort();
            return strings.Distinct();
        }

        public override IScanner GetScanner(IVsTextLines buffer)
        {
            // C++ files get their own line scanner; every other extension, such as .c or .h, uses
            // the base scanner.
            if (IsCpp(buffer))
            {
                return new CppLineScanner();
            }

            return base.GetScanner(buffer);
        }

        private bool IsCpp(IVsTextLines buffer)
        {
            // The extension is lowercased first, so ".CPP" and ".Cpp" are treated the same as
            // ".cpp".
            string ext = Path.GetExtension(FilePathUtilities.GetFilePath(buffer)).ToLowerInvariant();

            return ext == ".cpp" || ext == ".hpp" || ext == ".c++" || ext == ".cc" || ext == ".cp" || ext == ".cxx";
        }

        private IEnumerable<string> GetIdentifiersInRange(IVsTextBuffer buffer, int startLine, int endLine, int col)
        {
            Source src = GetSource(buffer as IVsTextLines);
            int lengthofline = src.GetLineLength(endLine);

            // A column at or past the end of the line falls back to 0, so the text read starts at
            // the beginning of the earlier line.
            if (col >= lengthofline)
            {
                col = 0;
            }

            string text = src.GetText(startLine, col, endLine, lengthofline);

            return GetIdentifiers(text);
        }

        public IEnumerable<string> GetIdentifiers(string text)
        {
            // Scans with a fresh scanner and a state starting at 0, so results do not depend on
            // how the buffer was last colorized.
            AvrGccLanguageScanner scanner = new AvrGccLanguageScanner();
            scanner.SetSource(text, 0);

            LanguageServicesFactory.LanguageTokenInfo tokenInfo = new LanguageServicesFactory.LanguageTokenInfo();
            int state = 0;

            // Yields lazily, one token at a time, until the scanner reports no further tokens; the
            // same tokenInfo object is reused for each token.
            while (scanner.ScanTokenAndProvideInfoAboutIt(tokenInfo, ref state))
            {
                if (tokenInfo.TokenData.Type == TokenType.Identifier)
                {
                    yield return tokenInfo.Text;
                }
            }
        }

        public override Microsoft.VisualStudio.Package.LanguagePreferences GetLanguagePreferences()
        {
            // Created and subscribed only once; later calls return the same object, so the handler
            // is attached only a single time.
            if (preferences == null)
            {
                preferences = new GccLanguagePreferences(Site, typeof(AvrGccLanguageService).GUID, Name);
                preferences.Init();
                preferences.OnUserPreferencesChanged += preferences_OnUserPreferencesChanged;
            }

            return preferences;
        }

        void preferences_OnUserPreferencesChanged(VIEWPREFERENCES2[] viewPrefs, FRAMEPREFERENCES2[] framePrefs, LANGPREFERENCES2[] langPrefs, FONTCOLORPREFERENCES2[] fontColorPrefs)
        {
            // Index 0 exists here because GccLanguagePreferences raises the event only for a
            // non-empty language array.
            preferences.IndentSize = (int) langPrefs[0].uIndentSize;
            preferences.TabSize = (int) langPrefs[0].uTabSize;
            preferences.IndentStyle = (IndentingStyle)langPrefs[0].IndentStyle;

            // fInsertTabs is a numeric flag; only the value 1 turns tab insertion on.
            if (langPrefs[0].fInsertTabs == 1)
            {
                preferences.InsertTabs = true;
            }
            else
            {
                preferences.InsertTabs = false;
            }
        }

        #region IVsLanguageContextProvider Members

        int IVsLanguageContextProvider.UpdateLanguageContext(uint dwHint, IVsTextLines pBuffer, TextSpan[] ptsSelection, object pUC)
        {
            // Only the F1 help hint is handled; other hints succeed without changing the context.
            if ((uint)LanguageContextHint.LCH_F1_HELP != dwHint)
            {
                return VSConstants.S_OK;
            }

            if (pBuffer == null)
            {
                return VSConstants.E_UNEXPECTED;
            }

            // The device comes from the current project; without a device name or a matching
            // device no help keyword can be built.
            string project = ProjectInfo.CurrentDevice;
            if (string.IsNullOrEmpty(project))
            {
                return VSConstants.E_UNEXPECTED;
            }

            IDevice device = ATServiceProvider.DeviceService.GetDeviceFromName(project);
            if (device == null)
            {
                return VSConstants.E_FAIL;
            }

            IVsUserContext userContext = pUC as IVsUserContext;

            if (userContext == null)
            {
                return VSConstants.E_UNEXPECTED;
            }

            // Only the first selection span is used to pick the help token.
            if (ptsSelection.Length == 0)
            {
                return VSConstants.E_UNEXPECTED;
            }

            TextSpan selSpan = ptsSelection[0];

            string tokenstr;

            if (pBuffer.GetLineText(selSpan.iStartLine, selSpan.iStartIndex, selSpan.iEndLine, selSpan.iEndIndex, out tokenstr) != VSConstants.S_OK)
            {
                return VSConstants.E_FAIL;
            }

            // The old keyword is removed first so a previous lookup's keyword cannot remain next
            // to the new one.
            userContext.RemoveAttribute("keyword", null);

            // A blank selection falls back to a keyword taken from around the span; if that helper
            // throws, the blank token is kept and the lookup still goes on.
            if (string.IsNullOrWhiteSpace(tokenstr))
            {
                try
                {
                    //Dont break out when we cant find the keyword for the token, rather use the paragraph. If we cant find that we display no result.
                    tokenstr = VsLanguageContextProviderHelper.GetHelpKeywordsWithoutSpan(pBuffer, selSpan, true);
                }
                catch (Exception)
                {
                }
            }
                
            // A device-specific keyword is preferred; when none exists, a keyword built without
            // the device is used instead.
            string helpstring = DeviceExtensions.GetHelpKeywordString(device, tokenstr);
            if (!string.IsNullOrEmpty(helpstring))
            {
                userContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", helpstring);
            }
            else
            {
                userContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", VsLanguageContextProviderHelper.GetHelpKeywordWithoutDevice(tokenstr));
            }
            // Filters limit help results to C and to this product and version; SetDirty marks the
            // context as changed so the new attributes are picked up.
            userContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Filter, "devlang", "c");
            userContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Filter, "product", ATServiceProvider.StudioInfoService.ProductName);
            userContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Filter, "productversion", ATServiceProvider.StudioInfoService.ProductVersion.ToString());
            userContext.SetDirty(1);
            return VSConstants.S_OK;
        }

        #endregion

        public override string GetFormatFilterList()
        {
            // The list alternates a description with its pattern, each ended by a newline: here
            // one pair for .c files and one for .h files.
            return "C File (*.c)\n*.c\nInclude files (*.h)\n*.h\n";
        }

        public override ViewFilter CreateViewFilter(CodeWindowManager mgr, IVsTextView newView)
        {
            return new AvrGccViewFilter(mgr, newView);
        }

        public override int ValidateBreakpointLocation(IVsTextBuffer buffer, int line, int col, TextSpan[] pCodeSpan)
        {
            if (pCodeSpan != null)
            {
                pCodeSpan[0].iStartLine = line;
                pCodeSpan[0].iStartIndex = col;
                pCodeSpan[0].iEndLine = line;
                pCodeSpan[0].iEndIndex = col;

                if (buffer != null)
                {
                    int lineLength;
                    buffer.GetLengthOfLine(line, out lineLength);
                    pCodeSpan[0].iStartIndex = 0;
                    pCodeSpan[0].iEndIndex = lineLength;
                }

                return VSConstants.S_OK;
            }
            // Without a span array there is nowhere to report a location, so S_FALSE is returned.
            return VSConstants.S_FALSE;
        }

        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public IEnumerable<AvrGccDeclaration> GetSnippets()
        {
            // Snippets are loaded on first use; each later call reuses the same dictionary.
            LoadSnippets();

            // Each call builds new declaration objects from the cached expansions.
            return _expansionsDictionary.Values.Select(expansion => new AvrGccDeclaration(expansion));
        }

        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public bool ContainsSnippet(string snippetShortcutName)
        {
            LoadSnippets();

            return _expansionsDictionary.ContainsKey(snippetShortcutName);
        }

        private void LoadSnippets()
        {
            // The dictionary is created before the text manager is asked, so if the manager is
            // unavailable it stays empty and loading is not attempted again.
            if (_expansionsDictionary == null)
            {
                _expansionsDictionary = new Dictionary<string, VsExpansion>();
                IVsTextManager2 manager = ATServiceProvider.GetService<SVsTextManager, IVsTextManager2>();
                if (manager != null)
                {
                    foreach (VsExpansion expansion in new SnippetsEnumerator(manager, GetLanguageServiceGuid()))
                    {
                        if (!string.IsNullOrEmpty(expansion.shortcut))
                        {
                            // A later snippet with the same shortcut replaces an earlier one;
                            // entries without a shortcut are skipped.
                            _expansionsDictionary[expansion.shortcut] = expansion;
                        }
                    }
                }
            }
        }

        public override AuthoringScope GetAuthoringScope(object sourceParseResult)
        {
            // The cast holds for sources made by CreateSource, which always builds an
            // AvrGccSource.
            return new AvrGccAuthoringScope(this, (AvrGccSource)GetSource(LastActiveTextView), sourceParseResult);
        }

        public override Source CreateSource(IVsTextLines buffer)
        {
            return new AvrGccSource(this, buffer, GetColorizer(buffer));
        }

        /// <summary>
        /// OnParseComplete from a background parse calls this method. At this point, it's safe to process the
        /// data associated with the parse and discard it.
        /// </summary>
        /// <param name="req"></param>
        public override void OnParseComplete(ParseRequest req)
        {
            base.OnParseComplete(req);
            LoadSnippets();
            base.OnParseComplete(req);
        }

        public override void OnIdle(bool periodic)
        {
            Source source = GetSource(LastActiveTextView);
            if (source != null)
            {
                // A parse time of int.MaxValue is reset to 0 before the base idle handling reads
                // it.
                if (source.LastParseTime == int.MaxValue)
                {
                    source.LastParseTime = 0;
                }
            }
            base.OnIdle(periodic);
        }

        public override void HighlightBraces(AvrGccSource source, ParseRequest request)
        {
            int startIndex = 0;

            // At column 0 there is no character before the caret to check, so a plain
            // brace-highlight request ends here.
            if (request.Col == 0 && request.Reason == ParseReason.HighlightBraces)
            {
                return;
            }

            // The character just before the caret is checked first; for caret column 5 that is
            // column 4.
            if (request.Col > 0)
            {
                startIndex = request.Col - 1;
            }

            // request.Text holds the whole text, so the line and column are turned into an offset
            // into it.
            int index = source.GetPositionOfLineIndex(request.Line, startIndex);
            char ch = request.Text[index];

            // If the character before the caret is not a bracket, the one at the caret is tried
            // instead, with startIndex moved along so the highlighted span still matches it.
            if (!BracketPairType.IsCharAValidBracketType(ch) && index + 1 < request.Text.Length)
            {
                index++;
                startIndex++;
                ch = request.Text[index];
            }

            var pairType = BracketPairType.FromChar(ch);
            if (pairType != null)
            {
                var pairFinder = new BracketPairFinder(pairType);
                // Pairs are found across the whole text for this bracket type; no partner, for
                // example on an unbalanced bracket, means nothing is highlighted.
                int? partnerIndex = pairFinder.FindPairs(request.Text).FindPartnerIndex(index);

                if (partnerIndex.HasValue)
                {
                    // The first span covers the bracket found next to the caret.
                    request.Sink.FoundMatchingBrace = true;

                    int line;
                    int col;
                    // The partner's offset is turned back into a line and column so a
                    // one-character span can be built for it.
                    source.GetLineIndexOfPosition(partnerIndex.Value, out line, out col);

                    // Pair 2 seems to work for = angle and brackets. Pair is needed for ()
                    request.Sink.MatchPair(
                        new TextSpan
                            {
                                iStartLine = request.Line,
                                iEndLine = request.Line,
                                iStartIndex = startIndex,
                                iEndIndex = startIndex + 1
                            }, 
                        new TextSpan
                            {
                                iStartLine = line,
                                iEndLine = line,
                                iStartIndex = col,
                                iEndIndex = col + 1
                            }, 
                        0);
                }
            }
        }
    }
}
