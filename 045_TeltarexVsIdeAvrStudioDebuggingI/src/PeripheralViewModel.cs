/*
 * A top-level tree node for one peripheral. The constructor wraps each register group of the
 * Peripheral in a RegisterGroupViewModel and chooses the tree children from them. Header and
 * ToolTip both show the caption, and SortHeader exposes the name for ordering.
 */
using ObvaFen.Services.Device;
using System.Collections.Generic;
using System.Linq;


namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    internal class PeripheralViewModel : GenericPeripheralViewModel
    {
        private readonly Peripheral m_peripheral;
        private IEnumerable<GenericPeripheralViewModel> m_children;

        public override string Header => m_peripheral.Caption;

        public override string ToolTip => m_peripheral.Caption;

        public string SortHeader => m_peripheral.Name;

        public PeripheralViewModel(Peripheral peripheral)
        {
            m_peripheral = peripheral;
            SetupChildren();
        }

        private void SetupChildren()
        {
            IEnumerable<RegisterGroupViewModel> registerGroups = from rg in m_peripheral.RegisterGroups
                                                                 select new RegisterGroupViewModel(rg);
            // The query is copied into a list, so each group view model is created once and not
            // again on every enumeration.
            RegisterGroups = new List<RegisterGroupViewModel>(registerGroups);
            // With exactly one group, that group's items become this node's children directly,
            // which skips a redundant level in the tree. With zero or several groups, the group
            // nodes themselves are the children, so zero groups gives an empty list.
            Items = (RegisterGroups.Count() == 1) ? RegisterGroups.First().Items : RegisterGroups;
        }

        public IEnumerable<RegisterGroupViewModel> RegisterGroups
        {
            get;
            private set;
        }

        /// <summary>
        /// Peripheral children can be either registers or other peripherals
        /// </summary>
        public override IEnumerable<GenericPeripheralViewModel> Items
        {
            get
            {
                return m_children;
            }

            protected set
            {
                m_children = value;
                // The setter first runs from the constructor, before any listener can be attached,
                // so that first notification reaches no one.
                this.OnPropertyChanged("Items");
            }
        }
    }
}
