/*
 * Bindable model for one dialog button: each setter stores its value and raises PropertyChanged
 * with the property's name so a bound view refreshes. A new button starts focused exactly when it
 * is created as the default; later changes to IsDefault leave IsFocused alone.
 */
using System.ComponentModel;

namespace Teltarex.VsIde.Common.DialogService
{
	internal class TeltarexDialogButton : ITeltarexDialogButton, INotifyPropertyChanged
	{
		private bool m_isDefault;
		private object m_content;
		private bool m_isFocused;

		public TeltarexDialogButton(object content, bool isDefault = false)
		{
			Content = content;
			IsDefault = isDefault;
			IsFocused = isDefault;
		}

		public bool IsDefault
		{
			get { return m_isDefault; }
			set
			{
				m_isDefault = value;
				NotifyPropertyChanged("IsDefault");
			}
		}

		public object Content
		{
			get { return m_content; }
			set
			{
				m_content = value;
				NotifyPropertyChanged("Content");
			}
		}

		public bool IsFocused
		{
			get { return m_isFocused; }
			set
			{
				m_isFocused = value;
				NotifyPropertyChanged("IsFocused");
			}
		}

		#region ISupportPropertyChange members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(string propertyname)
		{
			// Copied to a local so a handler removed between the null check and the call cannot
			// cause a null invocation.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyname));
			}
		}

		#endregion
	}
}
