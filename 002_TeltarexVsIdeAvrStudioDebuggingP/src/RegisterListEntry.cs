using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    /// <summary>
    /// This class describes a simple register entry, where the register value can be represented by one register
    /// </summary>
    public partial class RegisterListEntry : ProcessorListEntry
    {
        /// <summary>
        /// A null group is the default. Content shows the key until the first Update. The writable
        /// check uses the adapter snapshot at construction time; IsReadOnly is not rechecked later.
        /// </summary>
        public RegisterListEntry(string key,string name, IProcessorAdapter adapter, string group = null)
            : base(key, adapter)
        {
            string address;

            Name = name;
            Group = group;

            address = key;
            Content = key;

            //update button status
            if (Adapter.IsWritable(ContextKey))
                AllowWrite();
            else
                IsReadOnly = true;

            ToolTip = address;
        }

        private uint m_numberBase = 16;
        /// <summary>
        /// Which base to take display in (8 = octal, 10 = decimal, 16 = hexadecimal)
        /// </summary>
        public uint NumberBase
        {
            get
            {
                return m_numberBase;
            }
            set
            {
                // Other bases are ignored, but the change notification is still raised.
                if ((8 == value) || (10 == value) || (16 == value))
                {
                    m_numberBase = value;
                }
                OnPropertyChanged("NumberBase");
            }
        }

        /// <summary>
        /// Changes the value of the register
        /// </summary>
        /// <param name="newValue">New value to be set</param>
        override public void SetValue(ulong newValue)
        {
            Adapter.SetRegisterValue(ContextKey, newValue);
            // Refresh to get actual values
            Update();
        }
        
        /// <summary>
        /// Changes the value of the register
        /// </summary>
        /// <param name="stringValue">New value to be set, in string format: "0x0F"</param>
        override public void SetValue(string stringValue)
        {
            try
            {
                string value = stringValue;
                uint numberBase = NumberBase;
                // A prefix overrides NumberBase: "0b101" gives 5 and "0x1F" gives 31. Without a
                // prefix, "10" is 10 on the decimal cycle counter and 16 on hex entries.
                if (System.Text.RegularExpressions.Regex.IsMatch(value, "^0[bB]"))
                    numberBase = 2;
                else if (System.Text.RegularExpressions.Regex.IsMatch(value, "^0[xX]"))
                    numberBase = 16;
                value = System.Text.RegularExpressions.Regex.Replace(value, "^0[bB]", "");
                value = System.Text.RegularExpressions.Regex.Replace(value, "^0[xX]", "");

                // Text that fails to parse is caught below and restores the displayed value.
                ulong newValue  = Convert.ToUInt64(value, (int)numberBase);
                SetValue(newValue);
            }
            catch (FormatException)
            {
                // In case of a format exception, we refresh to clear up the value.
                Update();
            }
        }

        /// <summary>
        /// Refreshes the value of the register
        /// </summary>
        override public void Update()
        {
            try
            {
                // Update the value of my register
                Size = Adapter.GetRegisterSize(ContextKey);
                // For a key not in the snapshot, the adapter throws ArgumentException and Size and
                // Value keep their previous values.
                Value = Adapter.GetRegisterValue(ContextKey);
            }
            catch (ArgumentException)
            {
                // Do not crash if registers still haven't filled up.
            }
        }

    }
}
