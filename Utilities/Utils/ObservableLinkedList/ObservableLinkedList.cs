// A linked list that tells bound views when packets are added or dropped at its ends.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Teltarex.VsIde.AvrStudio.Utils.ObservableLinkedList
{
    /// <summary>
    /// Only AddLast, RemoveFirst and Clear notify. Changes made through the nodes from First or
    /// Last are not reported.
    /// </summary>
    public class ObservableLinkedList<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        private readonly LinkedList<T> _list = new LinkedList<T>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get { return _list.Count; }
        }

        public LinkedListNode<T> First
        {
            get { return _list.First; }
        }

        public LinkedListNode<T> Last
        {
            get { return _list.Last; }
        }

        public LinkedListNode<T> AddLast(T value)
        {
            var node = _list.AddLast(value);
            // The new item's index is the last one, Count - 1 after adding.
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, _list.Count - 1));
            return node;
        }

        public void RemoveFirst()
        {
            // On an empty list First is null, so this throws before anything changes or is
            // reported.
            var value = _list.First.Value;
            _list.RemoveFirst();
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, value, 0));
        }

        public void Clear()
        {
            _list.Clear();
            // Reset, because the removed items are not reported one by one.
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged(NotifyCollectionChangedEventArgs e)
        {
            // Handlers run at once on the calling thread.
            CollectionChanged?.Invoke(this, e);
        }
    }
}
