using System;
using System.Collections.Generic;

namespace Teltarex.AVRStudio.Branding.ASQuickLaunch
{
    /// <summary>
    /// Class to hold the quick launch search results
    /// </summary>
    [Serializable]
    public class SearchResultDataSet
    {
        #region Public members
        /// <summary>
        /// Query string to be set to get the result
        /// </summary>
        public List<string> QueryStringList { get; private set; }

        /// <summary>
        /// Contains the search result
        /// </summary>
        public ResultDescriptor SearchResultSet { get; private set; }
        #endregion
        #region constructor
        /// <summary>
        /// Creates <see cref="SearchResultDataSet"/>
        /// </summary>
        /// <param name="queryString">Query string for which the result to be searched</param>
        /// <param name="resultSet">Contains the search result</param>
        public SearchResultDataSet(List<string> queryString, ResultDescriptor resultSet)
        {
            // Keeps the caller's list itself, not a copy, so later changes to that list change
            // what matches.
            this.QueryStringList = queryString;
            this.SearchResultSet = resultSet;
        }
        #endregion
        #region Public methods
        /// <summary>
        /// To get result from dataset in <see cref="SearchDRSetPopulator"/>
        /// </summary>
        /// <param name="queryString">query String</param>
        /// <returns> <see cref="ResultDescriptor"/></returns>
        public ResultDescriptor GetResultSet(string queryString)
        {
            // Null means none of this entry's keys equals the query.
            if (!HasResultSet(queryString))
            {
                return null;
            }
            return SearchResultSet;
        }
        #endregion
        #region private methods
        /// <summary>
        /// To check if result is available for the query
        /// </summary>
        /// <param name="queryString">query string</param>
        /// <returns>bool result</returns>
        private bool HasResultSet(string queryString)
        {
            // Whole-string, case-sensitive comparison: "build" matches neither "Build" nor "build
            // project".
            return this.QueryStringList.Contains(queryString);
        }
        #endregion
    }
}
