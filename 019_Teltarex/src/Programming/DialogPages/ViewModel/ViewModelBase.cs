/*
 * Supplies PropertyChanged and a helper that raises it for one property; when the name is omitted,
 * CallerMemberName fills in the calling member.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Teltarex.Programming.DialogPages.ViewModel
{
    /// <summary>
    /// Base class for view models that raise property change notifications.
    /// </summary>
    public abstract class ViewModelBase<T> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate first means an unsubscribe between the check and the call
            // cannot lead to a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
