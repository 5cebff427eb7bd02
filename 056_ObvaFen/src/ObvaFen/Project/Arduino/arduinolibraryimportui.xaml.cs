/*
 * Backs a dialog for choosing Arduino libraries to import. On open it takes the IDE path from
 * ArduinoLibraryImport and loads that IDE's libraries. It groups them by the architectures value
 * in each library's library.properties, with one tree node per group and a checkbox per library.
 * The browse button opens the Visual Studio folder dialog and reloads the tree from the chosen
 * folder. OK passes every checked library to the importer as a name and path pair, and the dialog
 * closes only when that succeeds; Library and Architechtures are the bound row and group types.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ObvaFen.Project.Arduino.ProjectImport;
using ObvaFen.Services;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell.Interop;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Arduino.IDE.Library;
using Microsoft.VisualStudio;
using ObvaFen.Utilities.Shell;

namespace ObvaFen.Project.Arduino
{
    /// <summary>
    /// Interaction logic for ArduinoLibraryImportUI.xaml
    /// </summary>
    public partial class ArduinoLibraryImportUI : DialogWindow, INotifyPropertyChanged
    {
        private ArduinoLibraryImport importer;

        /// <summary>
        /// Reused list that the SelectedItems getter clears and refills on every read.
        /// </summary>
        List<ArduinoLibrary> _SelectedItems = new List<ArduinoLibrary>();

        /// <summary>
        /// Largest folder name, in characters, that the browse dialog may write into the unmanaged
        /// buffer.
        /// </summary>
        const int maxFileLength = 1000;

        /// <summary>
        /// Tree source with one Architechtures entry per group, cleared and refilled on each load.
        /// </summary>
        private ObservableCollection<Architechtures> librariesView = new ObservableCollection<Architechtures>();
        public ArduinoLibraryImportUI()
        {
            InitializeComponent();
            Initialize();
        }

        private void Initialize()
        {
            EnvDTE.DTE dte = ATServiceProvider.GetServiceProvider().GetService(typeof(SDTE)) as EnvDTE.DTE;
            if (dte != null)
            {
                // Clears DTE's automation flag that suppresses UI, so message boxes and dialogs
                // raised from here can show.
                dte.SuppressUI = false;
            }
            importer = new ArduinoLibraryImport();
            idePathText.Text = importer.ArduinoIDEPath;
            // DataContext is the window itself, so XAML bindings resolve against its members.
            DataContext = this;
            AddLibrariesToListView(idePathText.Text);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItems rebuilds its list on every access, so this check and the loop below
            // each scan the whole tree.
            if (SelectedItems.Count == 0) {
                MessageBox.Show("Arduino library is not selected for import", "Arduino Library Import");
                return;
            }
			try {
                List<KeyValuePair<string, string>> selectedLibaries = new List<KeyValuePair<string, string>>();
                foreach (var item in SelectedItems)
                {
                    selectedLibaries.Add(new KeyValuePair<string, string>(item.Name, item.Path));
                }

                // An exception from the import is shown in a message box and the dialog stays open
                // with its selection intact.
                importer.AddLibrariesToProject(selectedLibaries);				
				Close();
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Arduino Library Import");
			}
        }

        private void idePathButton_Click(object sender, RoutedEventArgs e)
        {
            // A cancelled or failed dialog returns a default struct with a zero name pointer,
            // which PtrToStringAuto turns into null, so the check below leaves the list and path
            // unchanged.
            string arduinoLocation = Marshal.PtrToStringAuto(GetArduinoInstallationFolderViaDialog().pwzDirName);

            if (!string.IsNullOrEmpty(arduinoLocation))
            {
                // The list is reloaded before the text box is updated, so if loading throws, the
                // box still shows the previous path.
                AddLibrariesToListView(arduinoLocation);
                idePathText.Text = arduinoLocation;

                e.Handled = true;
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
       
        private void AddLibrariesToListView(string idePath)
        {
            // Sets the importer's path before LoadArduinoLibraries is called on it; clearing the
            // view discards all earlier check marks.
            importer.ArduinoIDEPath = idePath;
            librariesView.Clear();

            IEnumerable<ArduinoLibrary> libraries = importer.LoadArduinoLibraries();

            var libs = GroupLoadedLibraries(libraries);

            foreach (var item in libs)
            {
                Architechtures arch = new Architechtures();
                arch.ArchName = item.Key;

                foreach (var path in item.Value)
                {
                    // Every library starts unchecked; its name is the row text and the
                    // ArduinoLibrary is kept for the OK handler.
                    arch.LibrariesList.Add(new Library(path.Name, false, path));
                }

                librariesView.Add(arch);
            }

            this.tvMain.ItemsSource = librariesView;
        }

        /// <summary>
        /// Groups by the exact architectures string and leaves out libraries that have no
        /// library.properties or no architectures key. Values "*", "avr" and "avr" give Base
        /// Libraries with one entry and avr with two, while "avr,sam" forms a group of its own.
        /// </summary>
        private Dictionary<string, List<ArduinoLibrary>> GroupLoadedLibraries(IEnumerable<ArduinoLibrary> libraries)
        {
            Dictionary<string, List<ArduinoLibrary>> res = new Dictionary<string, List<ArduinoLibrary>>();
            foreach (ArduinoLibrary lba in libraries)
            {
                string arch = getArchiarchitecture(lba.Path);
                if (!string.IsNullOrEmpty(arch))
                {
                    string groupString = getHeaderString(arch);
                    if (!res.ContainsKey(groupString))
                    {
                        var libs = new List<ArduinoLibrary>();
                        libs.Add(lba);
                        res[groupString] = libs;
                    }
                    else
                        res[groupString].Add(lba);

                }
            }

            return res;
        }

        private string getArchiarchitecture(string libraryPath)
        {
            string fPath = Path.Combine(libraryPath, "library.properties");
            if (!System.IO.File.Exists(fPath))
                return string.Empty;

            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            string[] content = System.IO.File.ReadAllLines(fPath);

            foreach (var itm in content)
            {
                // Text before the first '=' is the key and the rest is rejoined as the value, so
                // "path=a=b" gives key "path" and value "a=b"; a line without '=' gets an empty
                // value, and a repeated key keeps its last value.
                var kv = itm.Split(new char[] { '=' });
                string value = string.Join("=", kv.Skip(1).ToArray());

                keyValuePairs[itm.Split(new char[] { '=' })[0]] = value; // some have '=' in paths :(
            }

            string architectures;
            // Returns the raw, untrimmed value, or an empty string when the key is absent, which
            // GroupLoadedLibraries treats as no group.
            return keyValuePairs.TryGetValue("architectures", out architectures) ? architectures : string.Empty;
        }

        private string getHeaderString(string platform)
        {
            // "*" marks libraries for every architecture and gets its own heading; any other value
            // is used unchanged.
            if (platform == "*")
                return "Base Libraries";
            else
                return platform;
        }

         private List<ArduinoLibrary> SelectedItems
        {
            get
            {
                _SelectedItems.Clear();
                foreach (Architechtures item in librariesView)
                {
                    foreach (var lib in item.LibrariesList)
                    {
                        // Only checked rows are gathered, across all groups in tree order.
                        if (lib.IsChecked == true)
                            _SelectedItems.Add(lib.ArduinoLibInfo);
                    }
                }

                return _SelectedItems;
            }
        }

        unsafe private VSBROWSEINFOW GetArduinoInstallationFolderViaDialog()
         {
             // Returns the filled struct on S_OK, or a default one on any other result, including
             // cancel.
             IVsUIShell shellService = ATServiceProvider.GetService<SVsUIShell, IVsUIShell>();
             VSNSEBROWSEINFOW[] newDirsOptions = new VSNSEBROWSEINFOW[1];
             VSBROWSEINFOW[] browseParams = CreateBrowseParams();
             // The owner window from the shell replaces the main-window handle that
             // CreateBrowseParams put in.
             shellService.GetDialogOwnerHwnd(out browseParams[0].hwndOwner);
             if (shellService.GetDirectoryViaBrowseDlg(browseParams) != VSConstants.S_OK)
             {
                 return new VSBROWSEINFOW();
             }

             return browseParams[0];
         }

        unsafe private IntPtr AllocateUnmanagedBuffer()
        {
            // A zeroed array of 1001 chars is copied into the CoTaskMem block, so the buffer
            // starts as an empty null-terminated string; AllocCoTaskMem alone does not clear
            // memory.
            char[] badArea = new char[maxFileLength + 1];
            IntPtr ptrTobadArea = Marshal.AllocCoTaskMem(sizeof(char) * (badArea.Length + 1));
            Marshal.Copy(badArea, 0, ptrTobadArea, badArea.Length);
            return ptrTobadArea;
        }

        unsafe private IntPtr GetHandle()
        {
            // Throws NullReferenceException when DTE is unavailable, which stops the browse before
            // the dialog opens.
            DTE dte = ShellServices.DTE();
            if (dte != null)
            {
                return dte.MainWindow.HWnd;
            }
            else
            {
                throw new NullReferenceException("Unable to get the window handle for the main window.");
            }
        }

        private unsafe VSBROWSEINFOW[] CreateBrowseParams()
        {
            IntPtr ptrTobadArea = AllocateUnmanagedBuffer();

            VSBROWSEINFOW[] browseParams = new VSBROWSEINFOW[1];
            // lStructSize is measured on the default value already in the slot, which has the same
            // type; nMaxDirName matches the 1000-char buffer, and the dialog starts in the 32-bit
            // Program Files folder.
            browseParams[0] = new VSBROWSEINFOW()
                {
                    lStructSize = (uint)Marshal.SizeOf(browseParams[0]),
                    dwFlags = 1u,
                    pwzDlgTitle = "Select Arduino Installation folder",
                    nMaxDirName = maxFileLength,
                    hwndOwner = GetHandle(),
                    pwzDirName = ptrTobadArea,
                    pwzInitialDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)
                };

            return browseParams;
        }
    }

    #region Support classes
    /// <summary>
    /// Tree row for one library. Name is the text, IsChecked is bound to its checkbox and
    /// ArduinoLibInfo carries the loaded library back to the OK handler. Setting Name, Path or
    /// IsChecked raises PropertyChanged, but setting ArduinoLibInfo does not.
    /// </summary>
    public class Library : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public Library(string name, bool ischecked, ArduinoLibrary libInfo)
        {
            _name = name;
            _isChecked = ischecked;
            _arduinoLibInfo = libInfo;
        }

        private string _name;

        public string Name
        {
            get
            {
                return _name; 
            }

            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private string _path;

        public string Path
        {
            get 
            {
                return _path;
            }

            set
            {
                _path = value;
                OnPropertyChanged("Path");
            }
        }

        private bool _isChecked;

        public bool IsChecked
        {
            get { 
                return _isChecked;
            }

            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        private ArduinoLibrary _arduinoLibInfo;

        public ArduinoLibrary ArduinoLibInfo
        {
            get
            {
                return _arduinoLibInfo;
            }
            set
            {
                _arduinoLibInfo = value;
            }
        }
    }

    /// <summary>
    /// Tree group node. ArchName is upper-cased on read, so "Base Libraries" shows as BASE
    /// LIBRARIES. LibrariesList is created on first read, so rows can be added without assigning
    /// it.
    /// </summary>
    public class Architechtures : INotifyPropertyChanged
    {
        private ObservableCollection<Library> _libraries;

        private string _arch;

        public string ArchName
        {
            get
            {
                return _arch.ToUpper();
            }

            set
            {
                _arch = value;
                OnPropertyChanged("ArchName");
            }
        }

        public ObservableCollection<Library> LibrariesList
        {
            get
            {
                if (_libraries == null)
                    _libraries = new ObservableCollection<Library>();
                return _libraries;
            }
            set
            {
                _libraries = value;
                OnPropertyChanged("LibrariesList");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    #endregion

}
