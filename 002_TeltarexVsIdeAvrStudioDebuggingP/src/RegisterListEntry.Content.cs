using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView
{
    public partial class RegisterListEntry
    {
        public RegisterListEntry(string key, IProcessorAdapter adapter)
            : this(key, key, adapter)
        {
        }

        private List<ProcessorListEntry> m_subEntries = new List<ProcessorListEntry>();
        /// <summary>
        /// Flag rows of a status register.
        /// </summary>
        public List<ProcessorListEntry> SubEntries
        {
            get { return m_subEntries; }
        }

        /// <summary>
        /// Size of the register in bytes, from the last Update.
        /// </summary>
        public uint Size { get; protected set; }

        /// <summary>
        /// The value is a word address (program counter of an 8-bit device).
        /// </summary>
        public bool IsWordAddress { get; set; }

        protected void AddSubEntry(ProcessorListEntry entry)
        {
            m_subEntries.Add(entry);
        }

        protected void AllowWrite()
        {
            IsReadOnly = false;
        }

        override protected void FormatContent()
        {
            if (16 == NumberBase)
                Content = "0x" + Value.ToString("X" + (Size * 2));
            else
                Content = Convert.ToString((long)Value, (int)NumberBase);
        }
    }
}
