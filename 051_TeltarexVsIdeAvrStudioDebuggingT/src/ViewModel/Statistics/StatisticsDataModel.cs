using System.Collections;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.Statistics
{
    /// <summary>
    /// DataModel for TraceCoverage
    /// </summary>
    public class StatisticsDataModel
    {
        /// <summary>
        /// Initializes a new instance of the StatisticsDataModel class.
        /// </summary>
        /// <param name="data"></param>
        public StatisticsDataModel(List<StatisticsData> data)
        {
            // Stores the given list itself, not a copy.
            _datas=data;

        }

        #region Methods

        /// <summary>
        /// Function to get children.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public IEnumerable GetChildren(StatisticsData data)
        {
            // A null node asks for the top level, which is the whole list. A node without children
            // yields nothing.
            if (data == null)
            {
                foreach (StatisticsData item in _datas)
                    yield return item;
            }
            else if (HasChildren(data))
            {
                foreach (StatisticsData item in data.Items)
                    yield return item;
            }
        }


        /// <summary>
        /// Function to know whether it has children.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool HasChildren(StatisticsData data)
        {
            // Null nodes and null or empty Items count as having no children.
            return data != null && data.Items != null && data.Items.Count > 0;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Statistics Data.
        /// </summary>
        public List<StatisticsData> Datas
        {
            get { return _datas; }
        }
        #endregion

        #region Privates

        private List<StatisticsData> _datas;

        #endregion

    }
}
