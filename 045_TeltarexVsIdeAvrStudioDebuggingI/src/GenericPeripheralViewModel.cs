/*
 * A base for every node in the peripheral tree of the I/O view. Subclasses supply the header,
 * tooltip, child Items and an optional Value, while the base keeps the expanded and selected flags
 * and raises PropertyChanged so a bound view can update.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    using System.Collections.Generic;
    using System.ComponentModel;

    public abstract class GenericPeripheralViewModel : INotifyPropertyChanged
    {
        private bool m_isExpanded;
        private bool m_isSelected;

        public abstract string Header { get; }

        public abstract string ToolTip { get; }

        public bool IsExpanded
        {
            get
            {
                return m_isExpanded;
            }
            set
            {
                // The setter raises a notification even when the new value equals the old one.
                this.m_isExpanded = value;
                this.OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get
            {
                return m_isSelected;
            }
            set
            {
                this.m_isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        public abstract IEnumerable<GenericPeripheralViewModel> Items { get; protected set; }

        public virtual object Value => null;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a listener that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
