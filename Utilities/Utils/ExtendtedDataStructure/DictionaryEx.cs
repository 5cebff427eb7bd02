// A dictionary in which one item is found under every key that it names, and a key may lead to
// several items.
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Utils.ExtendtedDataStructure
{
    public abstract class DictionaryEx<TKey, TItem>
    {
        private readonly Dictionary<TKey, List<TItem>> _items;

        protected DictionaryEx(IEqualityComparer<TKey> equalityComparer)
        {
            _items = new Dictionary<TKey, List<TItem>>(equalityComparer);
        }

        /// <summary>
        /// The keys under which the item is kept.
        /// </summary>
        protected abstract IList<TKey> GetKeyForItem(TItem item);

        public void Add(TItem item)
        {
            var keys = GetKeyForItem(item);
            if (keys == null)
            {
                return;
            }
            foreach (var key in keys)
            {
                List<TItem> list;
                if (!_items.TryGetValue(key, out list))
                {
                    _items[key] = list = new List<TItem>();
                }
                list.Add(item);
            }
        }

        public bool Contains(TKey key)
        {
            return _items.ContainsKey(key);
        }

        public IList<TItem> this[TKey key]
        {
            get { return _items[key]; }
        }
    }
}
