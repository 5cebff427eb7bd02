/*
 * Modal dialog listing libraries that are already in the project, with a tick per library for
 * replacement and a backup option. AddLibraries adds one row per duplicate through setDuplicates
 * before showing the dialog. After it closes, AddLibraries reads isWindowCancelled,
 * isBackupFilesChecked and SelectedItems. Each row is an ArduinoLibraryDuplicate whose setters
 * raise change notifications.
 */
using Arduino.IDE.Library;
using Microsoft.VisualStudio.PlatformUI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ObvaFen.Project.Arduino
{
    /// <summary>
    /// Interaction logic for ArduinoLibraryImportDuplicates.xaml
    /// </summary>
    public partial class ArduinoLibraryImportDuplicates : DialogWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An empty property name tells WPF bindings that every property of this object has
        /// changed.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ArduinoLibraryImportDuplicates()
        {
            InitializeComponent();
            // The field starts true; only Replace clears it, so a window closed any way other than
            // Replace counts as cancelled.
            isWindowCancelled = true;
            // Gives the backup checkbox this window as data context; the backup option starts on.
            backupCheckBox.DataContext = this;
            this.isBackupFilesChecked = true;
        }

        /// <summary>
        /// Plain auto-property without change notification; AddLibraries reads it only after the
        /// dialog closes.
        /// </summary>
        public bool isBackupFilesChecked
        {
            get; set;
        }

        private List<ArduinoLibrary> _SelectedItems= new List<ArduinoLibrary>();
        /// <summary>
        /// Rebuilt from the list rows on every read, keeping rows whose overwrite flag is set. The
        /// same list instance is cleared and refilled, so a list obtained earlier changes on the
        /// next read. Every item must be an ArduinoLibraryDuplicate, since the foreach casts each
        /// one.
        /// </summary>
        public List<ArduinoLibrary> SelectedItems
        {
            get {
                _SelectedItems.Clear();
                foreach (ArduinoLibraryDuplicate library in this.listDuplicates.Items)
                {
                    if (library.isSelectedForOverwrite)
                    {
                        _SelectedItems.Add(library.Library);
                    }
                }
                return _SelectedItems;
            }
        }

        private bool _isWindowCancelled = true;

        public bool isWindowCancelled { get { return _isWindowCancelled; }
            set { _isWindowCancelled = value; NotifyPropertyChanged("");  } }

        public void setDuplicates(ArduinoLibrary library)
        {
            // New rows start ticked, so confirming without changes replaces every listed
            // duplicate.
            this.listDuplicates.Items.Add(new ArduinoLibraryDuplicate() { isSelectedForOverwrite = true, LibraryName = library.Name, Library = library });
        }

        private void btn_Click_Replace(object sender, RoutedEventArgs e)
        {
            isWindowCancelled = false;
            Close();
        }

        private void btn_Click_Cancel(object sender, RoutedEventArgs e)
        {
            isWindowCancelled = true;
            Close();
        }

    }

    /// <summary>
    /// Row model for one duplicate: the library, its display name and its overwrite flag, each
    /// setter notifying all properties as changed.
    /// </summary>
    class ArduinoLibraryDuplicate : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _isSelectedForOverwrite = true;

        public bool isSelectedForOverwrite
        {
            get { return _isSelectedForOverwrite; }
            set { _isSelectedForOverwrite = value; NotifyPropertyChanged(""); }
        }

        private ArduinoLibrary _Library;
        public ArduinoLibrary Library
        {
            get { return _Library; }
            set { _Library = value; NotifyPropertyChanged(""); }
        }

        private string _LibraryName = "";
        public string LibraryName
        {
            get { return _LibraryName; }
            set { _LibraryName = value; NotifyPropertyChanged(""); }
        }

    }
}
