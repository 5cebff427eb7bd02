using System.ComponentModel;
using System.IO;

namespace Acme.DataModel.Model
{
    /// <summary>
    /// One row in the modified-file list. IsSelected marks the file for overwrite.
    /// </summary>
    public class ModifiedFileItem : INotifyPropertyChanged
    {
        private string _name;
        private bool _isSelected;
        public ModifiedFileItem(string fileName, bool isConfigFile)
        {
            _name = fileName;
            IsConfigFile = isConfigFile;
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            // The setter raises no PropertyChanged, so bindings to Name or DisplayName do not
            // refresh.
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Gets the display name of the file to be displayed in the modified file list.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (IsConfigFile && !string.IsNullOrEmpty(Name))
                {
                    // Content of config folder in the ASF project and the Acme project is expected to be same.
                    // Also, the path separator should be / across all platforms.
                    return Path.Combine("config", Path.GetFileName(Name)).Replace("\\", "/");
                }
                return Name;
            }
        }

        /// <summary>
        /// Gets or sets whether the user wish this file to be overwritten. This will be decided by the user's selection in the user control.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Raises PropertyChanged even when the value is unchanged.
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets whether the file name refers to the config file from ASF project.
        /// </summary>
        public bool IsConfigFile { get; private set; }
        
        /// <summary>
        /// Property change notification event handler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate if a subscriber detaches in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
