// An observable list for list views that are filled in bulk: between BeginUpdate and EndUpdate no
// change is announced, and EndUpdate announces one reset.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Teltarex.VsIde.AvrStudio.Utils.Collections
{
    /// <summary>
    /// Each BeginUpdate raises a depth counter that both overrides check, so items still change but
    /// their notices are dropped until the last matching EndUpdate brings the depth back to zero.
    /// </summary>
    public class ItemCollection<T> : ObservableCollection<T>
    {
        private int _updateDepth;

        public void BeginUpdate()
        {
            _updateDepth++;
        }

        public void EndUpdate()
        {
            // An EndUpdate without a matching BeginUpdate leaves the depth at zero and raises
            // nothing. With Begin, Begin, End, the depth is 1 and the list stays silent.
            if (_updateDepth > 0 && --_updateDepth == 0)
            {
                base.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                base.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                // The dropped notices are not replayed, so listeners get one Reset and reread the
                // whole list.
                base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_updateDepth == 0)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_updateDepth == 0)
            {
                base.OnPropertyChanged(e);
            }
        }
    }
}
