using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;

using System.Resources;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Teltarex.ComponentManagerUI
{
    /// <summary>
    ///   This is the class that implements the package exposed by this assembly.
    ///   
    ///   The minimum requirement for a class to be considered a valid package for Visual Studio
    ///   is to implement the IVsPackage interface and register itself with the shell.
    ///   This package uses the helper classes defined inside the Managed Package Framework (MPF)
    ///   to do it: it derives from the Package class that provides the implementation of the 
    ///   IVsPackage interface and uses the registration attributes defined in the framework to
    ///   register itself and its components with the shell. These attributes tell the pkgdef creation
    ///   utility what data to put into .pkgdef file.
    ///   
    ///   To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
    ///   
    ///   In order to debug a plugin use http://msdn.microsoft.com/en-us/library/bb165049.aspx
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // This attribute is used to register the informations needed to show the this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [Guid(GuidList.guidComponentManagerUIPkgString)]
    // This attribute causes the auto-load feature to trigger the package load. This can never fail
    // due to race conditions because the context is exported by ObvaFen.Framework.ScriptingExtensibility
    [ProvideAutoLoadAttribute("{F1536EF8-92EC-443C-9ED7-FDADF150DA82}")]
    [ProvideAutomationObject("ComponentManager")]
    public sealed class ComponentManagerUIPackage : Package
    {
        #region Public constructors

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public ComponentManagerUIPackage()
        {
        
        }
        #endregion

        #region Private methods

        /// <summary>
        ///  Component Manager tool window that will be displayed in the parent window.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EventArgs</param>
        private void ShowToolWindow(object sender, EventArgs e)
        {
            // Get the instance number 0 of this tool window. This window is single instance so this instance
            // is actually the only one.
            // The last flag is set to true so that if the tool window does not exists it will be created.
            var window = FindToolWindow(typeof(ComponentManagerToolWindow), 0, true);

            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }
            var windowFrame = (IVsWindowFrame)window.Frame;
            ErrorHandler.ThrowOnFailure(windowFrame.Show());
        }


        #endregion

        #region Overridden Package Implementation

        /// <summary>
        ///   Initialization of the package; this method is called right after the package is sited, so this is the place where
        ///   you can put all the initialization code that rely on services provided by VisualStudio.
        ///   
        ///   WE CAN NOT add event handlers to application that can called from SDXWorkbenchShellImpl::ConstructTeamExplorer.
        ///   Any reference to the shell originating from this function will cause team explorer to be initialized and close
        ///   the window registered with it thus making it temporarily invisible.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies", Justification = "Event handlers added later")]
        protected override void Initialize()
        {
            base.Initialize();

            // Add our command handlers for menu (commands must exist in the .vsct file)
            var mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (null != mcs)
            {
                // 256 and 257 must equal the command IDs declared for this command set in the
                // .vsct file.
                var menuCommandID = new CommandID(GuidList.guidComponentManagerUICmdSet, 256);
                var menuItem = new MenuCommand(MenuItemCallback, menuCommandID);
                mcs.AddCommand(menuItem);
                // Create the command for the tool window
                var toolwndCommandID = new CommandID(GuidList.guidComponentManagerUICmdSet, 257);
                var menuToolWin = new MenuCommand(ShowToolWindow, toolwndCommandID);
                mcs.AddCommand(menuToolWin);
            }
        }

        #endregion

        #region  Event Handlers
        /// <summary>
        ///   This function is the callback used to execute a command when the a menu item is clicked.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">EventArgs</param>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            // Show a Message Box to prove we were here
            var uiShell = (IVsUIShell)GetService(typeof(SVsUIShell));
            // An empty class ID is what ShowMessageBox expects for a plain message box.
            var clsId = Guid.Empty;
            int result;
            ErrorHandler.ThrowOnFailure(uiShell.ShowMessageBox(0, ref clsId,
                                                               "ComponentManagerUI",
                                                               string.Format(CultureInfo.CurrentCulture, "Inside {0}.MenuItemCallback()", ToString()),
                                                               string.Empty, 0, OLEMSGBUTTON.OLEMSGBUTTON_OK,
                                                               OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST,
                                                               OLEMSGICON.OLEMSGICON_INFO, 0, out result));
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Serves the automation object declared by ProvideAutomationObject. The name comparison is
        /// case-sensitive, and a new instance is created on every request.
        /// </summary>
        protected override object GetAutomationObject(string name)
        {
            if (name.Equals("ComponentManager"))
            {
                return new ComponentManagerAutomation();
            }

            return base.GetAutomationObject(name);
        }

        #endregion
    }
}
