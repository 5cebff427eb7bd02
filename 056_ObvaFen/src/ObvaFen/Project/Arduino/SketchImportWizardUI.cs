/*
 * Runs the modal dialog where the user picks the Arduino installation folder, the sketch file and
 * the board for a sketch import. On load it reads the installation preferences on a background
 * task. Back on the UI thread, it fills the path fields and preselects the last used board. The
 * dialog binds to its own ArduinoWizardContext. Ok refuses to close while that context reports
 * errors, and both Ok and Cancel hand the context to the owning SketchImportWizard. The folder
 * browser is the Visual Studio shell dialog, which writes the chosen path into an unmanaged
 * buffer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using EnvDTE;
using System.Threading.Tasks;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils.Windows;
using Microsoft.VisualStudio.Shell.Interop;
using System.IO;
using Arduino.IDE.Board.Service;
using Arduino.IDE;
using ObvaFen.Utils;

namespace ObvaFen.Project.Arduino
{
    /// <summary>
    /// Interaction logic for SketchImportWizardUI.xaml
    /// </summary>
    public partial class SketchImportWizardUI
    {
        ArduinoPreferences preferences;
        /// <summary>
        /// The longest directory name, in characters, that the folder browser may return. It also
        /// sizes the unmanaged buffer.
        /// </summary>
        const int maxFileLength = 1000;
        ArduinoWizardContext localContext;
        SketchImportWizard parent;

        async void FindInstallationPathAsync()
        {
            // Read failures become null, which InvalidateUI ignores, so a missing or unreadable
            // installation leaves the fields unchanged.
            await Task.Run<ArduinoPreferences>(() =>
            {
                try
                {
                    return ArduinoInstallation.Read();
                
                }
                catch(Exception)
                {
                    return null;
                }
            }).ContinueWith((r) =>
            {
                // Runs on the captured UI synchronization context, so the text boxes are updated
                // from the UI thread.
                InvalidateUI(r.Result);
            },
            TaskScheduler.FromCurrentSynchronizationContext());
            
        }

        private void InvalidateUI(ArduinoPreferences result)
        {
            if (result == null)
                return;

            preferences = result;
            InvalidateUIInternal(result);
        }

        void InvalidateUIInternal(ArduinoPreferences result)
        {
            txtIDEPath.Text = result.InstallationPath ?? string.Empty;
            txtSketchFile.Text = result.LastUsedSketch ?? string.Empty;
            SetBoardFromRoughBoardName(result.LastUsedBoardName);
        }

        void SetBoardFromRoughBoardName(string lastUsedBoardName)
        {
            if (string.IsNullOrEmpty(lastUsedBoardName))
                return;

            // Compares lowercased strings, so the board prefix and the stored name need only match
            // apart from case. The first match is selected, and no match leaves the selection
            // unchanged.
            var boardsMatching = localContext.Boards.Where(x => x.Prefix.ToLower() == lastUsedBoardName.ToLower());

            if (!boardsMatching.Any())
                return;

            localContext.SelectedBoard = boardsMatching.First();
        }


        string GetArduinoSketchViaDialog()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                CheckFileExists = true,
                CheckPathExists = true,
                Filter = "Arduino Sketch Files (*.ino;*.pde)|*.ino;*.pde",
                Multiselect = false,
                Title = "Select Arduino Sketch"
            };
            SetCustomLocationsWithoutAnyHassle(ref dialog);
            var result = dialog.ShowDialog(this);
            // A cancelled or closed dialog yields an empty path, which the click handler treats as
            // no choice.
            if (!(result ?? false))
                return string.Empty;

            return dialog.FileName;
        }

        void SetCustomLocationsWithoutAnyHassle(ref Microsoft.Win32.OpenFileDialog dialog)
        {
            // A failure while adding recent sketch folders as custom places is swallowed, so the
            // dialog still opens without them.
            try
            {
                if (preferences != null)
                {
                    foreach (string filename in preferences.RecentSketches)
                    {
                        dialog.CustomPlaces.Add(new Microsoft.Win32.FileDialogCustomPlace(System.IO.Path.GetDirectoryName(filename)));
                    }
                }
            }
            catch (Exception)
            {
                //don't care
            }

        }

        VSBROWSEINFOW GetArduinoInstallationFolderViaDialog()
        {
            IVsUIShell uiShell = ATServiceProvider.GetService<SVsUIShell, IVsUIShell>();
            
            var browseParams = CreateBrowseParams();

            // Replaces the owner set in CreateBrowseParams with the handle the shell reports as
            // dialog owner.
            uiShell.GetDialogOwnerHwnd(out browseParams[0].hwndOwner);
            var res = uiShell.GetDirectoryViaBrowseDlg(browseParams);

            // Any result other than S_OK returns a zeroed structure, which the click handler
            // compares against to detect cancellation.
            if (res != Microsoft.VisualStudio.VSConstants.S_OK)
                return default(VSBROWSEINFOW);

            return browseParams[0];

        }

        VSBROWSEINFOW[] CreateBrowseParams()
        {
            IntPtr buf = AllocateUnmanagedBuffer();
            VSBROWSEINFOW[] s = new VSBROWSEINFOW[1];
            s[0] = new VSBROWSEINFOW
            {
                lStructSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(s[0]),
                dwFlags = 1,
                pwzDlgTitle = "Select Arduino Installation folder",
                nMaxDirName = maxFileLength,
                hwndOwner = GetHandle(),
                pwzDirName = buf,
                pwzInitialDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)
            };
            return s;
        }

        IntPtr AllocateUnmanagedBuffer()
        {
            // Allocates room for maxFileLength + 1 characters plus one more, at two bytes each:
            // (1001 + 1) * 2 = 2004 bytes. It copies in the zero-filled array, so the buffer
            // starts as an empty string.
            char[] chars = new char[maxFileLength + 1];
            IntPtr buf = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((chars.Length + 1) * 2);
            System.Runtime.InteropServices.Marshal.Copy(chars, 0, buf, chars.Length);
            return buf;
        }

        IntPtr GetHandle()
        {
            DTE dte = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SDTE)) as DTE;
            if (dte != null)
            {
                return dte.MainWindow.HWnd;
            }
            
            throw new NullReferenceException("Unable to get the window handle for the main window.");
        }



        public SketchImportWizardUI(SketchImportWizard parent)
        {
            this.parent = parent;
            InitializeComponent();
            localContext = new ArduinoWizardContext();
			DataContext = localContext;	
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FindInstallationPathAsync();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // WPF accepts DialogResult only while the window is open. The context is handed back
            // either way.
            if (this.IsLoaded)
                this.DialogResult = false;

            parent.UpdateContext(localContext);
            this.Close();
        }

        private void btnChooseSketch_Click(object sender, RoutedEventArgs e)
        {
            string sketch = GetArduinoSketchViaDialog();
            if (!string.IsNullOrEmpty(sketch))
            {
                localContext.FullPathToSketch = sketch;
            }
        }

        private void btnChooseArduinoIDEPath_Click(object sender, RoutedEventArgs e)
        {
            var vsbrowse = GetArduinoInstallationFolderViaDialog();

            // An all-default structure means the browse dialog was cancelled or failed, so nothing
            // changes.
            if (vsbrowse.Equals(new VSBROWSEINFOW()))
            {
                e.Handled = false;
                return;
            }

            // Reads the folder name that the shell wrote into the unmanaged buffer.
            var directory = System.Runtime.InteropServices.Marshal.PtrToStringAuto(vsbrowse.pwzDirName);
            try
            {
                // Setting the IDE folder on the context may throw FileNotFoundException. The
                // exception is shown to the user instead of propagating.
                localContext.ArduinoIdeBaseDirectory = directory;
            }
            catch (FileNotFoundException ex)
            {
                MessageBox.Show(ex.Message, "Norvador Studio");
            }
            e.Handled = true;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {

            // Validation is left to the context. With errors, the dialog stays open and lists
            // them.
            if(localContext.HasErrors)
            {
                MessageBox.Show(string.Join(Environment.NewLine, localContext.Errors), "Error in Input");
                return;
            }

            this.DialogResult = true;
            parent.UpdateContext(localContext);
            this.Close();
        }
    }
}
