using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Teltarex.VsIde.AvrStudio.Debugging.TraceView.Statistics
{
    /// <summary>
    ///     Extended Observable-Collection.
    /// </summary>
    /// <typeparam name="T">
    ///     The generic type parameter.
    /// </typeparam>
    internal class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        /// <summary>
        ///     Remove a range of items.
        /// </summary>
        /// <param name="index">
        ///     The item index.
        /// </param>
        /// <param name="count">
        ///     The number of items to be removed
        /// </param>
        public void RemoveRange(int index, int count) 
        {
            // Throws if a CollectionChanged handler is modifying the collection while a change is
            // being notified.
            CheckReentrancy();
            
            (this.Items as List<T>).RemoveRange(index, count);
            
            // Sends one Reset for the whole range instead of one event per item; listeners must
            // re-read the whole collection.
            this.OnReset();           
        }

        /// <summary>
        ///     Insert a range of items at a specific position.
        /// </summary>
        /// <param name="index">
        ///     The item index.
        /// </param>
        /// <param name="collection">
        ///     The collection.
        /// </param>
        public void InsertRange(int index, IEnumerable<T> collection)
        {
            CheckReentrancy();
            
            (this.Items as List<T>).InsertRange(index, collection);
            
            this.OnReset();          
        }

        /// <summary>
        ///     Event for the Reset Action.
        /// </summary>
        private void OnReset()
        {
            // Same property names that ObservableCollection raises itself, so bindings to the
            // count or the indexer refresh.
            this.OnPropertyChanged("Count");
            this.OnPropertyChanged("Item[]");
            // Reset carries no items or index; WPF collection views reject range actions that
            // carry several items.
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnPropertyChanged(string propertyName)        
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
