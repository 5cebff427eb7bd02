using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Teltarex.VsIde.AvrStudio.Utils;
using System.Windows;
using interop = Microsoft.VisualStudio.Shell.Interop;

using System.Linq;
using ObvaFen.Utilities.Shell;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideToolWindow(typeof(IoViewWindow))]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    [Guid("a7d79cce-4233-4198-9846-250a7bb03f31")]
    public sealed class IoViewPackage : Package
    {

        // member values
        private string m_currentMRUComboChoice;
        /// <summary>
        /// Last device passed to ReloadPeripherals; the peripherals are reloaded only when the
        /// resolved device name differs from this value.
        /// </summary>
        private string m_device;

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require
        /// any Visual Studio service because at this point the package object is created but
        /// not sited yet inside Visual Studio environment. The place to do all the other
        /// initialization is the Initialize method.
        /// </summary>
        public IoViewPackage()
        {
        }

        private void ShowToolWindow(object sender, EventArgs e)
        {
            ToolWindowPane window = this.FindToolWindow(typeof(IoViewWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }
            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());
        }

        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            // MPF sets up the package's services in base.Initialize, so it must run before
            // GetService is called.
            base.Initialize();
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                // Create the command for the tool window
                CommandID toolwndCommandID = new CommandID(GuidList.guidIoViewCmdSet, 257);
                OleMenuCommand menuToolWin = new OleMenuCommand(new EventHandler(ShowToolWindow), toolwndCommandID);
                mcs.AddCommand(menuToolWin);
                menuToolWin.BeforeQueryStatus += new EventHandler(IODebugMenuQueryStatus);

                // Create the combobox command for the tool window
                CommandID comboBoxCommandID = new CommandID(GuidList.guidIoViewCmdSet, 259);
                OleMenuCommand comboBoxCommand = new OleMenuCommand(new EventHandler(IoComboBoxHandler), comboBoxCommandID);
                // The "$" parameter description lets the combo box take free text typed by the
                // user, not only picks from its list.
                comboBoxCommand.ParametersDescription = "$";
                mcs.AddCommand(comboBoxCommand);

                // Create the Clear Filter command
                CommandID clearFilterCommandID = new CommandID(GuidList.guidIoViewCmdSet, 261);
                OleMenuCommand clearFilter = new OleMenuCommand(new EventHandler(ClearFilter), clearFilterCommandID);
                mcs.AddCommand(clearFilter);

                // Create the Registers Toggle command
                CommandID toggleRegistersCommandID = new CommandID(GuidList.guidIoViewCmdSet, 262);
                OleMenuCommand toggleRegisters = new OleMenuCommand(new EventHandler(ToggleRegisters), toggleRegistersCommandID);
                toggleRegisters.Checked = true;
                mcs.AddCommand(toggleRegisters);

                // Create the Peripherals Toggle command
                CommandID togglePeripheralsCommandID = new CommandID(GuidList.guidIoViewCmdSet, 263);
                OleMenuCommand togglePeripherals = new OleMenuCommand(new EventHandler(TogglePeripherals), togglePeripheralsCommandID);
                togglePeripherals.Checked = true;
                mcs.AddCommand(togglePeripherals);

                // This command is never shown; its BeforeQueryStatus is used as a hook the shell
                // polls, so device changes are picked up even though the command itself does
                // nothing.
                CommandID deviceCommandID = new CommandID(GuidList.guidIoViewCmdSet, 272);
                OleMenuCommand deviceCommand = new OleMenuCommand(new EventHandler(DeviceCommand), deviceCommandID);
                deviceCommand.BeforeQueryStatus += DeviceCommandQueryStatus;
                mcs.AddCommand(deviceCommand);

                // Create the Highlight Change Toggle command
                CommandID toggleHighlightCommandID = new CommandID(GuidList.guidIoViewCmdSet, (int)PkgCmdIDList.cmdidToggleHighlight);
                OleMenuCommand toggleHighlight = new OleMenuCommand(new EventHandler(ToggleHighlight), toggleHighlightCommandID);
                toggleHighlight.Checked = true;
                mcs.AddCommand(toggleHighlight);

                //
                // CONTEXT MENUS
                //

                // Create the Handler for the View On Right Click
                CommandID toggleAllHexCommandID = new CommandID(GuidList.guidTWShortcutMenuCmdSet, 257);
                // The shortcut menu group numbers its commands separately, so 256 to 259 here do
                // not clash with the tool window command group.
                OleMenuCommand toggleAllHex = new OleMenuCommand(new EventHandler(ToggleAllHex), toggleAllHexCommandID);
                toggleAllHex.BeforeQueryStatus += new EventHandler(ToggleAllHex_BeforeQueryStatus);
                mcs.AddCommand(toggleAllHex);

                // Create the Handler for the View On Right Click
                CommandID toggleHexCommandID = new CommandID(GuidList.guidTWShortcutMenuCmdSet, 256);
                OleMenuCommand toggleHex = new OleMenuCommand(new EventHandler(ToggleHex), toggleHexCommandID);
                toggleHex.BeforeQueryStatus += new EventHandler(ToggleHex_BeforeQueryStatus);
                mcs.AddCommand(toggleHex);

                // Create the Handler for the Refresh Menu On Right Click
                CommandID RefreshCommandID = new CommandID(GuidList.guidTWShortcutMenuCmdSet, 258);
                OleMenuCommand menuRefresh = new OleMenuCommand(new EventHandler(RefreshCmd), RefreshCommandID);
                menuRefresh.BeforeQueryStatus += new EventHandler(menuRefreshCmd_BeforeQueryStatus);
                mcs.AddCommand(menuRefresh);

                // Create the handler for the Copy Address Menu On Right Click
                CommandID CopyAddressCommandID = new CommandID(GuidList.guidTWShortcutMenuCmdSet, 259);
                OleMenuCommand menuCopyAddress = new OleMenuCommand(new EventHandler(CopyAddress), CopyAddressCommandID);
                menuCopyAddress.BeforeQueryStatus += new EventHandler(CopyAddress_BeforeQueryStatus);
                mcs.AddCommand(menuCopyAddress);

            }
        }

        private void ToggleHighlight(object sender, EventArgs e)
        {
            // FindToolWindow with create set to true makes the window if it does not exist yet, so
            // handlers that follow this pattern assume the window is there.
            IoView ioview = (IoView)(FindToolWindow(typeof(IoViewWindow), 0, true)).Content;

            ioview.IsChangeHighlighted = !ioview.IsChangeHighlighted;

            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;

            CommandID toggleMenuCmdID = new CommandID(GuidList.guidIoViewCmdSet, (int)PkgCmdIDList.cmdidToggleHighlight);
            // The checkmark is copied from the view after the toggle, so the menu always shows the
            // state the view actually has.
            mcs.FindCommand(toggleMenuCmdID).Checked = ioview.IsChangeHighlighted;
        }

        private void IoComboBoxHandler(object sender, EventArgs e)
        {
            OleMenuCmdEventArgs eventArgs = e as OleMenuCmdEventArgs;
            if (eventArgs != null)
            {
                object inParam  = eventArgs.InValue;
                IntPtr vOutParam = eventArgs.OutValue;
                // The shell either asks for the current value (OutValue set) or sends a new one
                // (InValue set), never both at once; any other combination is rejected.
                if (vOutParam != IntPtr.Zero && inParam != null)
                {
                    throw (new ArgumentException());
                }
                else if (vOutParam != IntPtr.Zero)
                {
                    // when vOutParam != IntPtr.Zero, we are displaying the current value for the combo.
                    Marshal.GetNativeVariantForObject(m_currentMRUComboChoice, vOutParam);
                }
                else if (inParam != null)
                {
                    // when pvaIn is not null, the user made a selection from the dropdown
                    // this string will be the current combo value
                    string newValue = inParam.ToString();
                    // The choice is saved first so the next query for the displayed value returns
                    // what the user just entered.
                    m_currentMRUComboChoice = newValue;
                    // Perform the requested action:
                    IoView ioview = (IoView)(FindToolWindow(typeof(IoViewWindow), 0, true)).Content;

                    ioview.ViewModel.SetFilter(newValue);
                }
                else { throw (new ArgumentException()); }
            }
            else { throw (new ArgumentException()); }
        }

        private void ClearFilter(object sender, EventArgs e)
        {
            IoView ioview = (IoView)(FindToolWindow(typeof(IoViewWindow), 0, true)).Content;
            ioview.ViewModel.SetFilter(string.Empty);
        }

        private void ToggleRegisters(object sender, EventArgs e)
        {
            IoView ioview = (IoView)(this.FindToolWindow(typeof(IoViewWindow), 0, true)).Content;
            ioview.ToggleRegisterVisibility();
            RefreshToggles();
        }

        private void TogglePeripherals(object sender, EventArgs e)
        {
            IoView iowiew = (IoView)(this.FindToolWindow(typeof(IoViewWindow), 0, true)).Content;
            iowiew.TogglePeripheralVisibiltiy();
            RefreshToggles();
        }

        /// <summary>
        /// The checkmarks are read back from the controls' Visibility instead of being flipped, so
        /// they stay in step even if the view changes visibility some other way.
        /// </summary>
        private void RefreshToggles()
        {
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                CommandID togglePeripheralsCommandID = new CommandID(GuidList.guidIoViewCmdSet, 263);
                MenuCommand populatePeripheralsCmd = mcs.FindCommand(togglePeripheralsCommandID);

                CommandID toggleRegistersCommandID = new CommandID(GuidList.guidIoViewCmdSet, 262);
                MenuCommand populateRegistersCmd = mcs.FindCommand(toggleRegistersCommandID);

                IoView ioWindow = (IoView)(FindToolWindow(typeof(IoViewWindow), 0, true)).Content;

                bool visible = ioWindow.peripheralTreeView.Visibility == System.Windows.Visibility.Visible;
                populatePeripheralsCmd.Checked = visible;

                visible = ioWindow.registerListView.Visibility == System.Windows.Visibility.Visible;
                populateRegistersCmd.Checked = visible;
            }
        }


        private void ToggleAllHex(object sender, EventArgs e)
        {
            IoView ioview = (IoView)this.FindToolWindow(typeof(IoViewWindow), 0, true).Content;
            ioview.ViewModel.DisplayAsHex = !ioview.ViewModel.DisplayAsHex;
        }

        private void ToggleAllHex_BeforeQueryStatus(object sender, EventArgs e)
        {
            IoView ioView = (IoView)this.FindToolWindow(typeof(IoViewWindow), 0, true).Content;
            // mcs is dereferenced without a check, so this relies on the menu service being
            // present whenever the query comes in.
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            CommandID toggleAllHexCommandID = new CommandID(GuidList.guidTWShortcutMenuCmdSet, 257);
            MenuCommand toggleAllHex = mcs.FindCommand(toggleAllHexCommandID);

            if (toggleAllHex != null)
            {
                toggleAllHex.Checked = ioView.ViewModel.DisplayAsHex;
            }
        }


        private void ToggleHex(object sender, EventArgs e)
        {
            IoView ioview = (IoView)this.FindToolWindow(typeof(IoViewWindow), 0, true).Content;

            GenericRegisterViewModel selectedReg = ioview.ViewModel.GetSelectedRegisterItem();

            if (selectedReg != null)
            {
                selectedReg.DisplayAsHex = !selectedReg.DisplayAsHex;
            }
        }

        private void ToggleHex_BeforeQueryStatus(object sender, EventArgs e)
        {
            IoView ioView = (IoView)this.FindToolWindow(typeof(IoViewWindow), 0, true).Content;
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            CommandID ToggleHexCommandID = new CommandID(GuidList.guidTWShortcutMenuCmdSet, 256);
            MenuCommand ToggleHex = mcs.FindCommand(ToggleHexCommandID);

            if (ToggleHex == null)
            {
                return;
            }

            GenericRegisterViewModel selectedReg = ioView.ViewModel.GetSelectedRegisterItem();
            if (selectedReg != null)
            {
                ToggleHex.Enabled = true;
                ToggleHex.Checked = selectedReg.DisplayAsHex;
            }
            else
            {
                ToggleHex.Enabled = false;
                ToggleHex.Checked = false;
            }
        }

        private void RefreshCmd(object sender, EventArgs e)
        {
            IoView ioView = (IoView)this.FindToolWindow(typeof(IoViewWindow), 0, true).Content;
            ioView.ViewModel.RefreshValues();
        }

        /// <summary>
        /// Shows the tool window command only when a solution with a loaded project is open.
        /// </summary>
        private void IODebugMenuQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand menuCommand = (OleMenuCommand)sender;
            if (menuCommand == null)
                return;
            // Starts hidden and disabled so that the command is only offered when the solution
            // check succeeds.
            menuCommand.Visible = false;
            menuCommand.Enabled = false;
            {
                if (SolutionHelper.IsSolutionLoadedAndContainsLoadedProject())
                {
                    menuCommand.Visible = true;
                    menuCommand.Enabled = true;
                }
            }
        }

        private void menuRefreshCmd_BeforeQueryStatus(object sender, EventArgs e)
        {
            IoView ioView = (IoView)this.FindToolWindow(typeof(IoViewWindow), 0, true).Content;

            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            CommandID RefreshCommandID = new CommandID(GuidList.guidTWShortcutMenuCmdSet, 258);
            MenuCommand menuRefresh = mcs.FindCommand(RefreshCommandID);

            if (menuRefresh != null && ioView != null)
            {
                menuRefresh.Enabled = ioView.ViewModel.IsDebugging;
            }
        }

        private void CopyAddress(object sender, EventArgs e)
        {
            IoView ioview = (IoView)this.FindToolWindow(typeof(IoViewWindow), 0, true).Content;

            GenericRegisterViewModel reginst = ioview.ViewModel.GetSelectedRegisterItem();

            if (reginst != null)
            {
                // Format "X2" pads to at least two hex digits and grows for wider values: 0x5
                // gives "0x05" and 0x1A3 gives "0x1A3".
                Clipboard.SetText("0x" + reginst.Address.ToString("X2"));
            }
        }

        private void CopyAddress_BeforeQueryStatus(object sender, EventArgs e)
        {
            IoView ioView = (IoView)this.FindToolWindow(typeof(IoViewWindow), 0, true).Content;

            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            CommandID CopyAddressCommandID = new CommandID(GuidList.guidTWShortcutMenuCmdSet, 259);
            MenuCommand menuCopyAddress = mcs.FindCommand(CopyAddressCommandID);

            if (menuCopyAddress != null && ioView != null)
            {
                menuCopyAddress.Enabled = ioView.ViewModel.GetSelectedRegisterItem() != null;
            }
        }

        // Dummy call.
        private void DeviceCommand(object sender, EventArgs e)
        {
        }

        private void DeviceCommandQueryStatus(object sender, EventArgs e)
        {
            var menuCommand = sender as OleMenuCommand;
            // The target is checked first because the project can change while the target stays;
            // an empty name falls back to the project's "avrdevice" property.
            var device = GetDeviceNameFromTarget(); // Use target service to retrieve the device used in a debug session
            if (device == String.Empty) // Otherwise use the project settings (don't check project settings first because the project might change without the target being recreated)
            {
                device = GetProjectFileProperty("avrdevice");
            }

            // If it's changed, we need to update the peripherals now
            if (device != m_device)
            {
                // create is false here, so a window that has never been opened is not built just
                // to poll. m_device stays as it was, which means the reload happens once the
                // window exists.
                ToolWindowPane window = FindToolWindow(typeof (IoViewWindow), 0, false);
                if (window != null)
                {
                    var ioView = window.Content as IoView;
                    if (ioView != null)
                    {
                        m_device = device;
                        ioView.ViewModel.Model.ReloadPeripherals(m_device);
                    }
                }
            }

            menuCommand.Text = device == string.Empty ? "No device." : device;
            // Only the Text is used; the command stays hidden.
            menuCommand.Visible = false;
        }

        internal static string GetProjectFileProperty(string property)
        {
            // Get the startup project of the solution
			var dte = ShellServices.DTE();
			if (dte == null) 
				return string.Empty;
			var sb = dte.Solution.SolutionBuild;
			if (sb == null)
				return string.Empty;
			if (sb.StartupProjects == null)
				return string.Empty;
			var all = ((Array)sb.StartupProjects).Cast<string>();
			// The startup project names are joined with nothing between them, so the lookup only
			// matches when there is exactly one startup project; with none the result is empty and
			// the method returns early.
			var startup = all.Aggregate(String.Empty, (current, el) => current + el);
            if (String.Empty == startup)
                return String.Empty;

            var sol = global::ObvaFen.Services.ATServiceProvider.GetService<SVsSolution, IVsSolution>();
            if (sol == null)
                return String.Empty;
            var result = string.Empty;
            try
            {
                interop.IVsHierarchy p;
                sol.GetProjectOfUniqueName(startup, out p);
                var project = p as IVsBuildPropertyStorage;
                if (project == null)
                    return String.Empty;

                // Reads the value stored in the project file itself, using no configuration
                // (null), so the same value is returned whatever build configuration is active.
                project.GetPropertyValue(property, null, (uint)_PersistStorageType.PST_PROJECT_FILE, out result);
                return result;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        internal static string GetDeviceNameFromTarget()
        {
            var s = Package.GetGlobalService(typeof(global::ObvaFen.Services.STargetService)) as AvrStudio.Services.TargetService.ITargetService;
            if (s == null)
                return string.Empty;
            var target = s.GetCurrentTarget();
            if (target == null)
                return string.Empty;
            if (target.DeviceContext == null)
                return string.Empty;
            // An empty string means no device; the callers check for it to decide to fall back to
            // the project settings.
            return (target.DeviceContext.GetName());
        }
        #endregion
    }
}
