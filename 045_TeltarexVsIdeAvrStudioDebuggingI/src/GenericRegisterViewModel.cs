/*
 * A base view model for one register row. It wraps a RegisterInstance and listens to that
 * register's PropertyChanged, so any register update becomes an empty-name notification that makes
 * bound views re-read every property. Subclasses supply Header, ToolTip, Address and Value. The
 * formatted ValueAsString depends on DisplayAsHex, which falls back to the owning IoViewModel's
 * setting unless it is set on this row. A handler attached in the constructor turns each "Value"
 * notification into a "ValueAsString" notification, so the text stays in step.
 */
namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    using global::ObvaFen.Services.Device;
    using System.Collections.Generic;
    using System.ComponentModel;

    internal abstract class GenericRegisterViewModel : INotifyPropertyChanged
    {
        private bool m_isExpanded;
        private bool m_isSelected;
        private bool? m_displayAsHex = null;
        private IEnumerable<GenericRegisterViewModel> m_children;

        protected IoViewModel ViewModel { get; set; }
        public abstract string Header { get;  }

        public abstract string ToolTip { get; }

        public void UpdateProperties()
        {
            // Need to reload all property values
            this.OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// The hex width is two digits per byte of register size. For example, Size 2 and Value
        /// 0x1A give "X4" and the text "0x001A".
        /// </summary>
        public string ValueAsString => DisplayAsHex ? "0x" + Value.ToString("X" + Register.Size * 2) : Value.ToString();

        public bool DisplayAsHex
        {
            // While the row has no setting of its own (null), it follows the parent view model.
            // Once the setter runs, the row keeps its own value.
            get => this.m_displayAsHex ?? ViewModel.DisplayAsHex;
            set
            {
                this.m_displayAsHex = value;
                // The setter raises "Value" rather than "DisplayAsHex". The constructor's handler
                // turns that into a "ValueAsString" notification, so the displayed text is
                // re-read.
                this.OnPropertyChanged("Value");
            }
        }

        public abstract uint Address { get; }

        public abstract uint Value { get; }

        public IEnumerable<GenericRegisterViewModel> Children
        {
            get => m_children;
            protected set
            {
                m_children = value;
                this.OnPropertyChanged("Children");
            }
        }

        public RegisterInstance Register { get; private set; }

        public GenericRegisterViewModel(IoViewModel parentModel, RegisterInstance rg)
        {
            ViewModel = parentModel;
            this.Register = rg;
            rg.PropertyChanged += RegisterChanged;
            // This handler runs only for the exact name "Value". The empty-name notifications from
            // UpdateProperties and RegisterChanged already cover ValueAsString, because an empty
            // name means all properties changed.
            this.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    this.OnPropertyChanged("ValueAsString");
                }
            };
        }

        private void RegisterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notify that all property values need to update
            this.OnPropertyChanged(string.Empty);
        }

        public bool IsExpanded
        {
            get => m_isExpanded;
            set
            {
                m_isExpanded = value;
                this.OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get => m_isSelected;
            set
            {
                m_isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
