/*
 * One quick-launch result that runs an IDE command through DTE when invoked. It is written to a
 * persistence string and read back from one by FromPersistenceData.
 */
using Microsoft.VisualStudio.Shell.Interop;
using ObvaFen.Utilities.Shell;

namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{
    /// <summary>
    /// One command found by the misc search; invoking it runs the command. Persisted as
    /// "command|description" (command names hold no separator).
    /// </summary>
    public class SearchResult : IVsSearchItemResult
    {
        private const char Separator = '|';

        public SearchResult(string commandName, string description, string tooltip, IVsSearchProvider provider)
        {
            // DisplayText gets the description and Description gets the command name, so the list
            // shows the description text.
            CommandName = commandName;
            DisplayText = description;
            Description = commandName;
            Tooltip = tooltip;
            SearchProvider = provider;
        }

        /// <summary>The IDE command run by InvokeAction.</summary>
        public string CommandName { get; private set; }

        public static SearchResult FromPersistenceData(string persistenceData, SearchProvider provider)
        {
            // Splits at the first separator, so a separator in the description survives:
            // "File.Open|Open a file" splits at 9 into "File.Open" and "Open a file".
            int split = persistenceData.IndexOf(Separator);
            // A result of -1 (no separator) or 0 (empty command name) gives no result.
            if (split <= 0)
            {
                return null;
            }
            // The tooltip is not persisted, so a restored result has an empty one.
            return new SearchResult(persistenceData.Substring(0, split), persistenceData.Substring(split + 1), "", provider);
        }

        public void InvokeAction()
        {
            var dte = ShellServices.DTE();
            // Without a DTE the invocation does nothing.
            if (dte != null)
            {
                dte.ExecuteCommand(CommandName);
            }
        }

        public string Description { get; private set; }

        public string DisplayText { get; private set; }

        public IVsUIObject Icon
        {
            get { return null; }
        }

        public string PersistenceData
        {
            // Joins the command with the displayed description, the form FromPersistenceData reads
            // back.
            get { return CommandName + Separator + DisplayText; }
        }

        public IVsSearchProvider SearchProvider { get; private set; }

        public string Tooltip { get; private set; }
    }
}
