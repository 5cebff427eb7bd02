/*
 * A plain data holder for one peripheral: its names, icon, help keyword, value groups, register
 * list and register groups. Registers is an ObservableCollection, so bound views see additions.
 * RegisterGroups starts as an empty list and is filled by other code.
 */
using ObvaFen.Services.Device;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    internal class Peripheral
    {
        #region Constructor
        public Peripheral(string name, string caption, string icon, string f1Keyword, IList<IValueGroup> valueGroups)
        {
            Registers = new ObservableCollection<RegisterInstance>();
            Caption = caption;
            Name = name;
            Icon = icon;
            ValueGroups = valueGroups;
            F1Keyword = f1Keyword;
            RegisterGroups = new List<RegisterGroupInstance>();
        }

        #endregion

        #region Properties
        public string Icon { get; set; }

        public ObservableCollection<RegisterInstance> Registers { get; private set; }

        public string Caption { get; set; }

        public string Name { get; set; }

        public IList<IValueGroup> ValueGroups { get; set; }

        public List<RegisterGroupInstance> RegisterGroups { get; set; }

        public string F1Keyword { get; private set; }
        #endregion


        #region Methods
        public override string ToString()
        {
            // If no caption is set, the runtime type name is used instead, so the result is never
            // null.
            return Caption ?? this.GetType().ToString();
        }
        #endregion

    }
}
