/*
 * Dialog over a FileChangeInfoVm that lists packs needing a version change and lets the user
 * install a missing pack version before updating the project. The install button runs
 * PackManager.exe with elevation on a background thread. On exit code 0 it marks that pack
 * installed through the approve-status handler, which switches back to the UI thread.
 * SelectedComponentsPackContext turns each listed pack into a ComponentContext, and the Update and
 * Close buttons end the dialog with true or false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Teltarex.ComponentManagerUI.ViewModel;
using ObvaFen.Services.Pack;
using Microsoft.VisualStudio.PlatformUI;

namespace Teltarex.ComponentManagerUI.View
{
    /// <summary>
    /// Interaction logic for FileChangeInfoControl.xaml
    /// </summary>
    public partial class FileChangeInfoControl : DialogWindow
    {

        /// <summary>
        /// Pairs each pack's selectedPackVersion, as pack version, with its
        /// currentVersionComponent, as component version. Returns an empty list when there is no
        /// view model or no packs, and throws if a version string does not parse as System.Version.
        /// </summary>
        public List<ComponentContext> SelectedComponentsPackContext
        {
            get
            {
                FileChangeInfoVm vm = DataContext as FileChangeInfoVm;
                List<ComponentContext> selectedPackOnContext = new List<ComponentContext>();
                if (vm != null && vm.packs != null)
                {
                    foreach (GuiPackInfo pack in vm.packs)
                    {
                        PackContext packContext = new PackContext(pack.Name, new Version(pack.selectedPackVersion));
                        selectedPackOnContext.Add(new ComponentContext(packContext, new Version(pack.currentVersionComponent)));
                    }
                }
                return selectedPackOnContext;
            }
        }

        public FileChangeInfoControl()
        {
            this.InitializeComponent();
        }

        public void Init(FileChangeInfoVm fileChangeInfoVm)
        {
            this.DataContext = fileChangeInfoVm;
            fileChangeInfoVm.ComponentChangeApproveStatusChanged +=
                fileChangeInfoVm_ComponentChangeApproveStatusChanged;
        }

        /// <summary>
        /// Goes through Dispatcher.Invoke because LoadPackmanager calls it from the worker thread.
        /// Setting InstallStatus to "Installed" also stops LoadPackmanager from launching the
        /// installer again for this pack.
        /// </summary>
        private void fileChangeInfoVm_ComponentChangeApproveStatusChanged(object sender, ComponentChangeApproveStatusEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                FileChangeInfoVm vm = DataContext as FileChangeInfoVm;
                GuiPackInfo pack = e.packInfo;
                pack.readyForUpgrade = true;
                pack.InstallStatus = "Installed";
                vm.RefreshView(pack);
            }
            );
        }

        /// <summary>
        /// Escapes a value for use inside double quotes on a Windows command line. Backslashes
        /// before a quote are doubled, plus one to escape the quote; other backslashes stay as they
        /// are. Trailing backslashes are doubled so they do not escape the closing quote. Example:
        /// a\"b becomes a\\\"b, and dir\ becomes dir\\. Null gives an empty string.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    builder.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    builder.Append('\\', backslashes);
                }
                builder.Append(ch);
                backslashes = 0;
            }
            builder.Append('\\', backslashes * 2);
            return builder.ToString();
        }

        /// <summary>
        /// Runs on the worker thread and blocks in WaitForExit until the installer ends; packs
        /// whose InstallStatus is not "Download and install" are ignored.
        /// </summary>
        private void LoadPackmanager(GuiPackInfo pack, FileChangeInfoVm vm, object sender)
        {
            try
            {
                if (pack != null)
                {
                    if (pack.InstallStatus == "Download and install")
                    {
                        // PackManager.exe is looked up in an atpackmanager folder beside the
                        // running executable.
                        string hostDir =
                           System.IO.Path.Combine(
                              System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName),
                              "atpackmanager");

                        // The runas verb asks Windows for elevation. Arguments are -i followed by
                        // pack name, vendor, selected version, version used in the project and
                        // device name, each escaped and quoted.
                        System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo
                        {
                            WorkingDirectory = hostDir,
                            Verb = "runas",
                            FileName = "PackManager.exe",
                            Arguments = string.Format("-i \"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\"", EscapeArgument(pack.Name), EscapeArgument(pack.Vendor), EscapeArgument(pack.selectedPackVersion), EscapeArgument(pack.packversionUsedInProject), EscapeArgument(pack.DeviceName))
                        };
                        System.Diagnostics.Process proc = new System.Diagnostics.Process();
                        proc.StartInfo = startInfo;
                        proc.EnableRaisingEvents = true;
                        vm.IsWaiting = true;
                        // Stays -1 unless an exit code is read, so only exit code 0 counts as
                        // installed.
                        int errorCode = -1;
                        proc.Start();
                        proc.WaitForExit();
                        if (proc != null)
                        {
                            errorCode = proc.ExitCode;
                        }
                        vm.IsWaiting = false;
                        if (errorCode == 0)
                        {
                            // Raises the approved status directly for this pack; the handler then
                            // applies the change on the UI thread.
                            fileChangeInfoVm_ComponentChangeApproveStatusChanged(sender, new ComponentChangeApproveStatusEventArgs(true, pack));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, such as the process not starting, only clears the busy flag; the
                // pack keeps its status, so the user can try again.
                vm.IsWaiting = false;
            }
        }

        private void OnClick_Install_Uninstall(object sender, RoutedEventArgs e)
        {
            // DataContext and the button's CommandParameter are read here on the UI thread,
            // because WPF objects cannot be accessed from the worker.
            FileChangeInfoVm vm = DataContext as FileChangeInfoVm;
            GuiPackInfo pack = ((System.Windows.Controls.Button)sender).CommandParameter as GuiPackInfo;
            System.Threading.Thread worker = new System.Threading.Thread(() =>
            {
                // A background thread does not keep the process alive, and running the install off
                // the UI thread keeps the dialog responsive while it waits.
                System.Threading.Thread.CurrentThread.IsBackground = true;
                LoadPackmanager(pack, vm, sender);
            }
            );
            worker.Start();
        }

        private void OnUpdateProject(object sender, RoutedEventArgs e)
        {
            // True tells the caller to go on with the project update; OnClose returns false
            // instead.
            this.DialogResult = true;
            this.Close();
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
