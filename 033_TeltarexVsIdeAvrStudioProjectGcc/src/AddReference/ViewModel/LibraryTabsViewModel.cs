/*
 * Provides change-notification plumbing and three view models, one per library list, that wrap the
 * data records and expose their fields for binding. Each view model keeps a reference to its
 * record and reads and writes the record's fields directly. A change made through the view model
 * is therefore what the write routines later see on the record, and the reverse also holds. Every
 * setter stores the value only when it differs, yet raises the notification on each assignment.
 */
using System.ComponentModel;

using Microsoft.VisualStudio.Shell;

using Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference.Model;
using Teltarex.VsIde.AvrStudio.Utils.Collections;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference.ViewModel
{
	/// <summary>
	/// Base class for view models that raise property change notifications.
	/// </summary>
	public abstract class ObservableObject : INotifyPropertyChanged
	{
		protected void RaisePropertyChanged(string propertyName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// Copied to a local before the null test, so a handler removed between the test and
			// the call cannot leave a null delegate being invoked.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}

	/// <summary>
	/// Defines a ViewModel for a project library tab.
	/// </summary>
	public class ProjectLibViewModel : ObservableObject
	{
		/// <summary>
		/// The wrapped record: the default constructor creates one with placeholder values, and the
		/// other stores the given record as is, so the view model and whoever built the record
		/// share it.
		/// </summary>
		private ProjectLibDataSet _dataset;

		#region Constructors
		public ProjectLibViewModel()
		{
			this._dataset = new ProjectLibDataSet();
		}

		public ProjectLibViewModel(ProjectLibDataSet obj)
		{
			this._dataset = obj;
		}
		#endregion

		/// <summary>
		/// Exposes the wrapped ProjectLibDataSet; assigning it replaces the record without raising
		/// any notification, so bound views keep the old values until they read again.
		/// </summary>
		public ProjectLibDataSet ToolChainLibDataSet
		{
			get { return this._dataset; }
			set { this._dataset = value; }
		}

		public string LibPath
		{
			get { return this._dataset.LibPath; }
			set
			{
				if (this._dataset.LibPath != value)
				{
					this._dataset.LibPath = value;
				}
				// Raised even when the value was equal, so bindings refresh on every assignment.
				this.RaisePropertyChanged("LibPath");
			}
		}

		public string LibName
		{
			get { return this._dataset.LibName; }
			set
			{
				if (this._dataset.LibName != value)
				{
					this._dataset.LibName = value;
				}
				this.RaisePropertyChanged("LibName");
			}
		}

		public string LibGUID
		{
			get { return this._dataset.LibGUID; }
			set
			{
				if (this._dataset.LibGUID != value)
				{
					this._dataset.LibGUID = value;
				}
				this.RaisePropertyChanged("LibGUID");
			}
		}
		
		/// <summary>
		/// The load routines set this to check entries already in the project, and the write
		/// routines read it to decide additions and removals.
		/// </summary>
		public bool HasSelected
		{
			get { return this._dataset.HasSelected; }
			set
			{
				if (this._dataset.HasSelected != value)
				{
					this._dataset.HasSelected = value;
				}
				this.RaisePropertyChanged("HasSelected");
			}
		}
	}

	/// <summary>
	/// Defines a ViewModel for other libraries.
	/// </summary>
	public class OtherLibViewModel : ObservableObject
	{
		private OtherLibDataSet _dataset;

		#region Constructors
		public OtherLibViewModel()
		{
			this._dataset = new OtherLibDataSet();
		}

		public OtherLibViewModel(OtherLibDataSet obj)
		{
			this._dataset = obj;
		}
		#endregion

		/// <summary>
		/// Exposes the wrapped OtherLibDataSet; replacing it raises no notification.
		/// </summary>
		public OtherLibDataSet ToolChainLibDataSet
		{
			get { return this._dataset; }
			set { this._dataset = value; }
		}

		public string LibPath
		{
			get { return this._dataset.LibPath; }
			set
			{
				if (this._dataset.LibPath != value)
				{
					this._dataset.LibPath = value;
				}
				this.RaisePropertyChanged("LibPath");
			}
		}

		public string LibName
		{
			get { return this._dataset.LibName; }
			set
			{
				if (this._dataset.LibName != value)
				{
					this._dataset.LibName = value;
				}
				this.RaisePropertyChanged("LibName");
			}
		}

		/// <summary>
		/// Browsed files are created checked, and WriteOtherLibs does not read this value.
		/// </summary>
		public bool HasSelected
		{
			get { return this._dataset.HasSelected; }
			set
			{
				if (this._dataset.HasSelected != value)
				{
					this._dataset.HasSelected = value;
				}
				this.RaisePropertyChanged("HasSelected");
			}
		}
	}

	/// <summary>
	/// Defines a ViewModel for toolchain library tab.
	/// </summary>
	public class ToolChainLibViewModel : ObservableObject
	{
		private ToolChainLibDataSet _dataset;

		#region Constructors
		public ToolChainLibViewModel()
		{
			this._dataset = new ToolChainLibDataSet();
		}

		public ToolChainLibViewModel(ToolChainLibDataSet obj)
		{
			this._dataset = obj;
		}
		#endregion

		/// <summary>
		/// Replacing the record raises no notification, as in the other two view models.
		/// </summary>
		public ToolChainLibDataSet ToolChainLibDataSet
		{
			get { return this._dataset; }
			set { this._dataset = value; }
		}

		public string LibPath
		{
			get { return this._dataset.LibPath; }
			set
			{
				if (this._dataset.LibPath != value)
				{
					this._dataset.LibPath = value;
				}
				this.RaisePropertyChanged("LibPath");
			}
		}

		public string LibName
		{
			get { return this._dataset.LibName; }
			set
			{
				if (this._dataset.LibName != value)
				{
					this._dataset.LibName = value;
				}
				this.RaisePropertyChanged("LibName");
			}
		}

		public bool HasSelected
		{
			get { return this._dataset.HasSelected; }
			set
			{
				if (this._dataset.HasSelected != value)
				{
					this._dataset.HasSelected = value;
				}
				this.RaisePropertyChanged("HasSelected");
			}
		}
	}
}
