using System.Collections.Generic;
using System.Linq;
using ObvaFen.Services.Device;
using MOTableItem = Teltarex.VsIde.AvrStudio.Debugging.IoView.GenericPeripheralViewModel;
using MOGroupTableItem = Teltarex.VsIde.AvrStudio.Debugging.IoView.RegisterGroupViewModel;
using MOBitfieldTableItem = Teltarex.VsIde.AvrStudio.Debugging.IoView.PeripheralBitfieldViewModel;


namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    /// <summary>
    /// Represents a register group as a tree node whose Items hold nested group nodes followed by
    /// bitfield nodes. The constructor stores the group instance and builds the children at once.
    /// Each nested group does the same in its own constructor, so the whole subtree is built when
    /// the top node is created.
    /// </summary>
    class RegisterGroupViewModel : GenericPeripheralViewModel
    {
        private RegisterGroupInstance m_registerGroupInstance;
        private IEnumerable<GenericPeripheralViewModel> m_children; // RegisterbFieldVMs + regGroupVM

        public RegisterGroupInstance RegisterGroup
        {
            get { return m_registerGroupInstance; }
        }

        public RegisterGroupViewModel(RegisterGroupInstance rgi)
        {
            m_registerGroupInstance = rgi;
            SetupChildren();

        }

        private void SetupChildren()
        {
            var all = new List<GenericPeripheralViewModel>(from rg in m_registerGroupInstance.RegisterGroups select new RegisterGroupViewModel(rg));

            // Pairs each register of the group with its bitfields, keeping only bitfields whose
            // Values is not null; the other bitfields get no node.
            var result = from r in Registers from bf in r.Bitfields where bf.Values != null select new { r, bf };

            var bfmos = from t in result select new PeripheralBitfieldViewModel(t.bf, t.r);

            var readable = new List<PeripheralBitfieldViewModel>(bfmos);

            // These are added after the groups, so nested groups are listed first.
            all.AddRange(bfmos);

            Items = all;
        }

        public override string Header
        {
            get { return m_registerGroupInstance.Name; }
        }

        public override string ToolTip
        {
            get { return m_registerGroupInstance.Caption; }
        }


        public override IEnumerable<GenericPeripheralViewModel> Items
        {
            get { return m_children; }
            // Raising the "Items" notification lets a bound tree redraw after the children are
            // replaced.
            protected set { m_children = value; OnPropertyChanged("Items"); }
        }

        public IEnumerable<RegisterInstance> Registers
        {
            get { return m_registerGroupInstance.Registers; }
        }
    }
}
