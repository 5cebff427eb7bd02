using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.ViewModel.Statistics
{
    /// <summary>
    /// Data class for TraceCoverage
    /// </summary>
    public class StatisticsData : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the StatisticsData class.  This empty constructor is required for TreeListView.
        /// </summary>
        public StatisticsData() { }

        /// <summary>
        /// Initializes a new instance of the StatisticsData class.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="codeLocation"></param>
        /// <param name="statisticstype"></param>
        /// <param name="unCoveredLines"></param>
        /// <param name="totalLines"></param>
        public StatisticsData(string name, CodeLocation codeLocation, StatisticsType statisticstype = StatisticsType.File, double unCoveredLines = 0, double totalLines = 0)
        {
            // Zero line counts, the defaults, make the getters sum them from Items on first read.
            Name = name;
            _totalCompiledLines = totalLines;
            _unCoveredLines = unCoveredLines;
            _statisticsType = statisticstype;
            CodeLocation = codeLocation;
            Items = new ObservableCollection<StatisticsData>();
        }

        #region Properties

        /// <summary>
        /// Details.
        /// </summary>
        public ObservableCollection<StatisticsData> Items
        {
            get; set;
        }

        /// <summary>
        /// Item Name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Code location.
        /// </summary>
        public CodeLocation CodeLocation
        {
            get; set;
        }

        /// <summary>
        /// Uncovered lines.
        /// </summary>
        public double UnCoveredLines
        {
            // Zero means not yet computed. The getter then sums UnCoveredLines over Items
            // recursively and caches the sum. Example: a file without its own count whose
            // functions report 3 and 5 uncovered gives 8. A node whose real count is zero is
            // summed again on every read.
            get
            {
                double detectedLines = 0;
                if (_unCoveredLines.Equals(0))
                {
                    CalculateTotalLines(Items, x => x.UnCoveredLines, ref detectedLines);
                    _unCoveredLines = detectedLines;
                }
                return _unCoveredLines;
            }
            set
            {
                _unCoveredLines = value;

            }
        }

        /// <summary>
        /// Total lines of function or file.
        /// </summary>
        public double TotalCompiledLines
        {
            get
            {
                double detectedLines = 0;
                if (_totalCompiledLines.Equals(0))
                {
                    CalculateTotalLines(Items, x => x.TotalCompiledLines, ref detectedLines);
                    _totalCompiledLines = detectedLines;
                }
                return _totalCompiledLines;
            }
            set
            {
                _totalCompiledLines = value;
            }
        }

        /// <summary>
        /// Calculate pecentage of total lines.
        /// </summary>
        public double Percentage
        {
            get
            {
                // Covered share in percent. Example: 20 total and 5 uncovered gives 75. With zero
                // total lines the double division gives NaN or infinity instead of throwing.
                // Values set through the setter are overwritten on the next read.
                _percentage = (TotalCompiledLines - UnCoveredLines) / TotalCompiledLines * 100;
                return _percentage;
            }
            set { this._percentage = value; }
        }

        /// <summary>
        /// Item Type.
        /// </summary>
        public StatisticsType StatisticsType
        {
            get
            {
                return _statisticsType;
            }

            set
            {
                _statisticsType = value;
            }
        }

        #endregion

        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Event 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Overrides
        /// <summary>
        /// Equal method for Dictionary add method.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Equality uses Name and the computed Percentage. Changing Items or line counts can
            // therefore change equality and the hash while the object sits in a hashed collection.
            if (obj != null && obj is StatisticsData)
            {
                if (ReferenceEquals(this, obj))
                    return true;

                var returnValue = obj as StatisticsData;
                if (returnValue.Name.Equals(Name) && returnValue.Percentage.Equals(Percentage))
                {
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the same two values as Equals, keeping equal objects at equal hashes.
                return Name != null ? Name.GetHashCode() + Percentage.GetHashCode() : base.GetHashCode();
            }
        }
        #endregion
        #region Private Methods

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Function to calculate total lines.
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="lines"></param>
        /// <param name="consolidatedLines"></param>
        private void CalculateTotalLines(ObservableCollection<StatisticsData> dataList, Func<StatisticsData, double> lines, ref double consolidatedLines)
        {
            // Adds each item's value into consolidatedLines; an item without a count of its own
            // already sums its descendants in its getter. An empty or null list adds nothing.
            if (dataList != null && dataList.Count > 0)
            {
                foreach (StatisticsData item in dataList)
                {
                    consolidatedLines += lines(item);
                }
            }
        }
        #endregion

        #region private members

        private string _name;
        private double _unCoveredLines;
        private double _totalCompiledLines;
        private StatisticsType _statisticsType;
        private double _percentage;
        #endregion
    }

}
