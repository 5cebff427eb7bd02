// A most-recently-used list for an editable combo box: the newest entry first, no repeats, at most
// the given number of entries.
using System;
using System.Collections.ObjectModel;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public class MruList : ObservableCollection<string>
    {
        private readonly int _size;

        public MruList(int size)
        {
            _size = size;
        }

        /// <summary>
        /// Puts the entry at the top; an entry already in the list (any case) moves up, and the oldest
        /// ones past the size fall off. Empty text is not added.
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
            while (Count > _size)
            {
                RemoveAt(Count - 1);
            }
        }
    }
}
