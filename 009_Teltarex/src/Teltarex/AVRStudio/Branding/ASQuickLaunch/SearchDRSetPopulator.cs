/*
 * Loads a quick launch keyword table once, in the static constructor. The table comes from
 * quicklaunch.metadata beside the executing assembly and is exposed as a shared list of
 * SearchResultDataSet entries. Each kvp element that has at least one key becomes one entry,
 * pairing its keys with a ResultDescriptor of description and command. Any failure while loading
 * is reported through the status service. The list then keeps whatever entries were added before
 * the failure, possibly none.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using ObvaFen.Services;

namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{
    class SearchDRSetPopulator
    {
        /// <summary>
        /// Filled only in the static constructor and handed to every caller as the same mutable
        /// instance; readonly protects the reference, not the contents.
        /// </summary>
        private static readonly List<SearchResultDataSet> _searchResultDataSet;
        #region Constructor
        static SearchDRSetPopulator()
        {
            _searchResultDataSet = new List<SearchResultDataSet>();
            // The path is resolved against the assembly's own directory, so the file must ship
            // next to the assembly.
            string xmlPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "quicklaunch.metadata");
            XmlDocument xmlDocument = new XmlDocument();
            try
            {
                xmlDocument.Load(xmlPath);

                if (xmlDocument != null)
                {
                    string description;
                    string command;
                    foreach (XmlNode kvpNode in xmlDocument.SelectNodes("kvps/kvp"))
                    {
                        // Keys keep their exact InnerText. SearchResultDataSet later matches them
                        // with List.Contains, so matching is exact and case-sensitive.
                        List<string> keys = kvpNode.SelectNodes("keys/key").Cast<XmlNode>().Select(key => key.InnerText).ToList();
                        // A kvp with no keys could never match a query, so it is skipped.
                        if (keys.Any())
                        {
                            // If value/Description or value/Command is missing, SelectSingleNode
                            // returns null and reading InnerText throws. The catch then stops
                            // loading at this kvp, and earlier entries stay in the list.
                            description = kvpNode.SelectSingleNode("value/Description").InnerText;
                            command = kvpNode.SelectSingleNode("value/Command").InnerText;
                            _searchResultDataSet.Add(new SearchResultDataSet(keys, new ResultDescriptor(description, command)));

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reports an error status with code 1000. The message names the file and gives the
                // exception message, and the inner exception is attached.
                ATServiceProvider.StatusService.ReportStatus(new Status(
                                1000,
                                StatusSeverity.Error,
                                String.Format("Error in loading {0} {1}", "quicklaunch.metadata", e.Message),
                                e.InnerException
                                ));
            }
        }
        #endregion
        #region public Members
        /// <summary>
        /// Quick search results
        /// </summary>
        internal static List<SearchResultDataSet> SearchResultDataSet
        {
            // Returns the shared list itself rather than a copy.
            get
            {
                return _searchResultDataSet;
            }
        }
        #endregion
    }
}
