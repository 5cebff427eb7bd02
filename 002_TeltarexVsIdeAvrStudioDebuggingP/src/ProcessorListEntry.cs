/*
 * Abstract base for every row of the processor view. It holds display state (Content, Name, Group,
 * ToolTip, enabled, read-only, selected) and the numeric Value, and each setter raises
 * PropertyChanged with the property's name so WPF bindings follow. Subclasses supply Update to
 * reread from the adapter and two SetValue overloads to write. The Value setter is protected, so
 * only subclasses change it, and it calls the FormatContent hook before notifying.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    public abstract class ProcessorListEntry : System.ComponentModel.INotifyPropertyChanged
    {
        public abstract void SetValue(UInt64 value);
        public abstract void SetValue(string stringValue);

        /// <summary>
        /// Shared with subclasses, which read and write registers through it by ContextKey.
        /// </summary>
        protected IProcessorAdapter Adapter { get; set; }

        public ProcessorListEntry(string key, IProcessorAdapter adapter)
        {
            // The key is the register name passed to the adapter. The view model also looks up the
            // keys "stopwatch" and "CYCLE_COUNTER".
            m_contextKey = key;
            Adapter = adapter;
        }

        private object m_content;
        /// <summary>
        /// Content to display
        /// </summary>
        public object Content
        {
            get
            {
                return m_content;
            }
            set
            {
                m_content = value;
                OnPropertyChanged("Content");
            }
        }


        private string m_contextKey;
        public string ContextKey
        {
            get
            {
                return m_contextKey;
            }
            set
            {
                m_contextKey = value;
                OnPropertyChanged("ContextKey");
            }
        }

        private string m_group = string.Empty;
        public string Group
        {
            get
            {
                return m_group;
            }
            set
            {
                m_group = value;
                OnPropertyChanged("Group");
            }        
        }

        /// <summary>
        /// Holds the Value from before the latest assignment, so IsChanged compares the last two
        /// readings: 5 then 7 gives true, and a further 7 gives false. Subclasses may overwrite it
        /// to suppress the highlight.
        /// </summary>
        protected UInt64 m_oldValue;
        virtual public bool IsChanged
        {
            get
            {
               return !m_oldValue.Equals(Value);
            }
        }

        private bool m_isEnabled = true;
        public bool IsEnabled
        {
            get
            {
                return  m_isEnabled;
            }
            set
            {
                m_isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        private bool m_isReadOnly = false;
        public bool IsReadOnly
        {
            get
            {
                return m_isReadOnly;
            }
            set
            {
                m_isReadOnly = value;
                OnPropertyChanged("IsReadOnly");
            }
        }


        private string m_name = string.Empty;
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Tooltip to display on mouse hover
        /// </summary>
        public string m_tooltip;
        public string ToolTip
        {
            get
            {
                return m_tooltip;
            }
            set
            {
                m_tooltip = value;
                OnPropertyChanged("ToolTip");
            }
        }

        private UInt64 m_value;
        public UInt64 Value
        {
            get
            {
                return m_value;
            }
            protected set
            {
                // The old value is saved before overwriting. IsChanged is notified along with
                // Value because it is derived from both.
                m_oldValue = m_value;
                m_value = value;

                // Update the content
                FormatContent();
                OnPropertyChanged("Value");
                OnPropertyChanged("IsChanged");
            }
        }

        private bool m_isSelected = false;
        public bool IsSelected
        {
            get
            {
                return m_isSelected;
            }
            set
            {
                m_isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public abstract void Update();

        // Use this method to update the formatting based on the value
        virtual protected void FormatContent(){}

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a concurrent unsubscribe between the check and
            // the call cannot leave a null to invoke.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
