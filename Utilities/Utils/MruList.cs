// A most-recently-used list for an editable combo box: the newest entry first, no repeats, at most
// Size entries.
using System;
using System.Collections.ObjectModel;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public class MruList : ObservableCollection<string>
    {
        public MruList(int size)
        {
            Size = size;
        }

        public int Size { get; private set; }

        /// <summary>
        /// Puts the entry at the top; an entry already in the list (any case) moves up, and the oldest
        /// ones past Size fall off. Empty text is not added.
        /// </summary>
        public void AddToList(string entry)
        {
            if (string.IsNullOrEmpty(entry))
            {
                return;
            }
            for (int i = Count - 1; i >= 0; i--)
            {
                if (string.Equals(this[i], entry, StringComparison.OrdinalIgnoreCase))
                {
                    RemoveAt(i);
                }
            }
            Insert(0, entry);
            while (Count > Size)
            {
                RemoveAt(Count - 1);
            }
        }
    }
}
