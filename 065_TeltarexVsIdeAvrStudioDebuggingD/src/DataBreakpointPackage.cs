using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using ObvaFen.Services;

using EnvDTE;

using Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint.WhenHit;
using Teltarex.VsIde.AvrStudio.Utils;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
  /// <summary>
  /// This is the class that implements the package exposed by this assembly.
  ///
  /// The minimum requirement for a class to be considered a valid package for Visual Studio
  /// is to implement the IVsPackage interface and register itself with the shell.
  /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
  /// to do it: it derives from the Package class that provides the implementation of the
  /// IVsPackage interface and uses the registration attributes defined in the framework to
  /// register itself and its components with the shell. These attributes tell the pkgdef creation
  /// utility what data to put into .pkgdef file.
  ///
  /// To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
  /// </summary>
  // This attribute tells the registration utility (regpkg.exe) that this class needs
  // to be registered as package.
  [PackageRegistration(UseManagedResourcesOnly = true)]
  // This attribute is used to register the informations needed to show the this package
  // in the Help/About dialog of Visual Studio.
  [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
  // This attribute is needed to let the shell know that this package exposes some menus.
  [ProvideMenuResource("Menus.ctmenu", 1)]
  [ProvideService(typeof(SDataBreakpointDialogService))]
  [ProvideService(typeof(SDataBreakpointService))]
  // This attribute registers a tool window exposed by this package.
  [ProvideToolWindow(typeof(DataBreakpointToolWindow))]
  [ProvideAutoLoad(UIContextGuids80.NoSolution)]
  [Guid(GuidList.guidDataBreakpointPkgString)]
  [ProvideAutomationObject("DataBreakpoint")]
  public sealed class DataBreakpointPackage : Package, IVsPersistSolutionOpts
  {
    #region Implementation of IVsPersistSolutionOpts interface


    /// <summary>
    /// The shell calls ReadUserOptions back with a stream for this key. It must match the key used
    /// when saving.
    /// </summary>
    int IVsPersistSolutionOpts.LoadUserOptions(IVsSolutionPersistence pPersistence, uint grfLoadOpts)
    {
      return pPersistence.LoadPackageUserOpts(this, DataBreakpointPersistance.DataBreakpointKeyStr);
    }

    /// <summary>
    /// Restores the saved breakpoints into the breakpoint service. The returned HRESULT goes
    /// straight back to the shell.
    /// </summary>
    int IVsPersistSolutionOpts.ReadUserOptions(IStream pOptionsStream, string pszKey)
    {
      IDataBreakpointService service = ATServiceProvider.DataBreakpointService;
      return DataBreakpointPersistance.Read(pOptionsStream, pszKey, service);
    }
    
    /// <summary>
    /// Asks the shell to call WriteUserOptions under DataBreakpointKeyStr when the solution's user
    /// options are saved.
    /// </summary>
    int IVsPersistSolutionOpts.SaveUserOptions(IVsSolutionPersistence pPersistence)
    {
      return pPersistence.SavePackageUserOpts(this, DataBreakpointPersistance.DataBreakpointKeyStr);
    }

    int IVsPersistSolutionOpts.WriteUserOptions(IStream pOptionsStream, string pszKey)
    {
      IDataBreakpointService service = ATServiceProvider.DataBreakpointService;
      return DataBreakpointPersistance.Write(pOptionsStream, pszKey, service);
    }

    #endregion

    #region Overridden Implementation

    protected override object GetAutomationObject(string name)
    {
      // Scripts and other add-ins reach the breakpoint automation object through this name.
      if (name == "DataBreakpoint")
        return DataBreakpointAutomation.Instance;
      return base.GetAutomationObject(name);
    }

    #endregion

    private DebugEventHandler _debugEventHandler;
    /// <summary>
    /// Default constructor of the package.
    /// Inside this method you can place any initialization code that does not require
    /// any Visual Studio service because at this point the package object is created but
    /// not sited yet inside Visual Studio environment. The place to do all the other
    /// initialization is the Initialize method.
    /// </summary>
    public DataBreakpointPackage()
    {
      Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));

      DataBreakpointPackage dataBreakpointPackage = this;
      // Promote is true, so the dialog service is offered beyond this package. The instance is
      // created by CreateService on first request.
      ServiceCreatorCallback callback = CreateService;

      ((IServiceContainer)dataBreakpointPackage).AddService(typeof(SDataBreakpointDialogService), callback, true);
      // The data breakpoint service, promoted too, binds its breakpoints on the targets of the target service.
      ((IServiceContainer)dataBreakpointPackage).AddService(typeof(SDataBreakpointService), (c, t) => new Services.DataBreakpointService.DataBreakpointService(
        new Services.DataBreakpointService.DataBreakpointProxy(ATServiceProvider.GetService<STargetService, ITargetService>())), true);
    }

    /// <summary>
    /// Answers only requests through this package's own container, and only for
    /// SDataBreakpointDialogService. Anything else yields null.
    /// </summary>
    private object CreateService(IServiceContainer container, Type serviceType)
    {
      if (container != this)
      {
        Trace.WriteLine("ServicesPackage.CreateService called from an unexpected service container.");
        return null;
      }

      if (typeof(SDataBreakpointDialogService) == serviceType)
      {
        return(new DataBreakpointDialogService());
      }

      Trace.WriteLine("ServicesPackage.CreateService called for an unknown service type.");
      return(null);
    }
    /////////////////////////////////////////////////////////////////////////////
    // Overriden Package Implementation

    private void ShowToolWindow(object sender, EventArgs e)
    {
      // Get the instance number 0 of this tool window. This window is single instance so this instance
      // is actually the only one.
      // The last flag is set to true so that if the tool window does not exists it will be created.
      ToolWindowPane window = this.FindToolWindow(typeof(DataBreakpointToolWindow), 0, true);
      // FindToolWindow was asked to create the window, so null here means creation failed.
      if ((window == null) || (window.Frame == null))
      {
        throw new NotSupportedException(Resources.CanNotCreateWindow);
      }
      ErrorHandler.ThrowOnFailure(((IVsWindowFrame)window.Frame).Show());
    }
    /// <summary>
    /// Initialization of the package; this method is called right after the package is sited, so this is the place
    /// where you can put all the initialization code that rely on services provided by VisualStudio.
    /// </summary>
    protected override void Initialize()
    {
      Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
      // This runs first so the package's services, including the menu command service, are
      // available below.
      base.Initialize();

      // Add our command handlers for menu (commands must exist in the .vsct file)
      OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
      // Without the menu command service, none of the three commands gets a handler.
      if (null != mcs)
      {
        // Create the command for adding a data breakpoint
        CommandID toolwndCommandID = new CommandID(GuidList.guidDataBreakpointCmdSet, (int)PkgCmdIDList.cmdidDataBreakpointControl);
        // The add command and the context menu command share MenuItemCallback, which tells them
        // apart by CommandID.ID.
        OleMenuCommand toolwinMenuItem = new OleMenuCommand(new EventHandler(MenuItemCallback), toolwndCommandID);
        mcs.AddCommand(toolwinMenuItem);
        toolwinMenuItem.BeforeQueryStatus += new EventHandler(DebugBreakpointMenuItem_BeforeQueryStatus);

        // Create the command for adding a data breakpoint from the code editor context menu
        CommandID dataBreakpointFromContextMenu = new CommandID(GuidList.guidDataBreakpointCmdSet, (int)PkgCmdIDList.cmdidAddDataBreakpointControl);
        OleMenuCommand dataBreakpointContextMenuItem = new OleMenuCommand(new EventHandler(MenuItemCallback), dataBreakpointFromContextMenu);
        mcs.AddCommand(dataBreakpointContextMenuItem);
        dataBreakpointContextMenuItem.BeforeQueryStatus += new EventHandler(CodeEditorContextMenuItem_BeforeQueryStatus);
        // Create the command for the tool window
        CommandID toolWindowCommandID = new CommandID(GuidList.guidDataBreakpointCmdSet, (int)PkgCmdIDList.cmdidDataBreakpoint);
        // Opens the tool window directly, without adding a breakpoint.
        OleMenuCommand debugBreakpointsToolWindow = new OleMenuCommand(ShowToolWindow,  toolWindowCommandID);
        mcs.AddCommand(debugBreakpointsToolWindow);
        debugBreakpointsToolWindow.BeforeQueryStatus += new EventHandler(DebugBreakpointToolWindowMenuItem_BeforeQueryStatus);
      }

      DTE dte = (DTE)GetGlobalService(typeof(DTE));
      IStudioEventsService studioEventsService = ATServiceProvider.EventsService;

      _debugEventHandler = new DebugEventHandler(dte, studioEventsService);
    }
    #region MenuItem Callback

    /// <summary>
    /// Shown and enabled only while SolutionHelper reports a loaded solution with a loaded project.
    /// Otherwise the item is hidden and disabled.
    /// </summary>
    private void DebugBreakpointToolWindowMenuItem_BeforeQueryStatus(object sender, EventArgs eventArgs)
    {
      var debugBreakpointMenuItem = (OleMenuCommand)sender;

      if (debugBreakpointMenuItem == null)
      {
        return;
      }
      
      // Reset first, because the same command object keeps its state between status queries.
      debugBreakpointMenuItem.Visible = false;
      debugBreakpointMenuItem.Enabled = false;

      if (SolutionHelper.IsSolutionLoadedAndContainsLoadedProject())
      {
        debugBreakpointMenuItem.Visible = true;
        debugBreakpointMenuItem.Enabled = true;
      }
    }

    /// <summary>
    /// Always visible, but enabled only in break mode with selected text or a word at the cursor.
    /// GetSelectedText runs on every status query.
    /// </summary>
    private void CodeEditorContextMenuItem_BeforeQueryStatus(object sender, EventArgs e)
    {
      var debugBreakpointMenuItem = (OleMenuCommand)sender;

      if (debugBreakpointMenuItem == null)
      {
        return;
      }
      var dte = (DTE)GetGlobalService(typeof(DTE));          
      debugBreakpointMenuItem.Enabled = !string.IsNullOrEmpty(GetSelectedText()) && dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode;
      debugBreakpointMenuItem.Visible = true;
    }

    /// <summary>
    /// Enabled only in break mode. Visible only when a solution with a loaded project is open.
    /// Without DTE it stays hidden and disabled.
    /// </summary>
    private void DebugBreakpointMenuItem_BeforeQueryStatus(object sender, EventArgs e)
    {
      var debugBreakpointMenuItem = (OleMenuCommand)sender;

      if (debugBreakpointMenuItem == null)
      {
        return;
      }

      debugBreakpointMenuItem.Enabled = false;
      debugBreakpointMenuItem.Visible = false;

      var dte = (DTE)GetGlobalService(typeof(DTE));  
      if (dte != null)
      {
        debugBreakpointMenuItem.Enabled = dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode;

        if (SolutionHelper.IsSolutionLoadedAndContainsLoadedProject())
        {
          debugBreakpointMenuItem.Visible = true;
        }
      }       
    }
    /// <summary>
    /// This function is the callback used to execute a command when the a menu item is clicked.
    /// See the Initialize method to see how the menu item is associated to this function using
    /// the OleMenuCommandService service and the MenuCommand class.
    /// </summary>
    private void MenuItemCallback(object sender, EventArgs e)
    {
      // Check sender
      var menuCommand = sender as MenuCommand;
      if (menuCommand != null)
      {
        // The tool window is shown afterwards even when the dialog was cancelled or adding failed.
        if (menuCommand.CommandID.ID == PkgCmdIDList.cmdidDataBreakpointControl)// Add Data Breakpoint
        {
          AddNewDatabreakpoint();
          ShowToolWindow(this, new EventArgs());
        }
        else if (menuCommand.CommandID.ID == PkgCmdIDList.cmdidAddDataBreakpointControl)
        {
          AddNewDatabreakpointFromContextMenu();
          ShowToolWindow(this, new EventArgs());
        }        
      }
    }

    #endregion

    #region Utility Functions

    /// <summary>
    /// Adds a write-only breakpoint for the selection or the word at the cursor. An unresolvable
    /// text shows an error box. Nothing is added, and nothing is shown, when the text or resolved
    /// expression is empty or the breakpoint service is missing.
    /// </summary>
    private void AddNewDatabreakpointFromContextMenu()
    {
      var automationObject = GetAutomationObject("DataBreakpoint") as DataBreakpointAutomation;
      string text = GetSelectedText();

      if (!string.IsNullOrEmpty(text))
      {
        // Trimmed so whitespace around a selection reaches neither the symbol lookup nor the
        // expression.
        text = text.Trim();
        string databreakpointExpression;
        uint size;

        if (GetValidDatabreakpointFromSelectedText(text, out databreakpointExpression, out size))
        {
          if (!string.IsNullOrEmpty(databreakpointExpression))
          {
            string warningMsg;
            // The warning box is shown only outside automation, since a modal box would block a
            // scripted caller. It is also skipped when the automation object is unavailable.
            if (HelperUtils.LocationResolutionHasWarning(text, out warningMsg) && automationObject != null && !automationObject.isInAutomation)
                System.Windows.MessageBox.Show(warningMsg, "Data Breakpoint", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);

            IDataBreakpointService service = ATServiceProvider.DataBreakpointService;
            if (service != null)
            {
              // Only the simulator takes an explicit size. Other configurations get the expression
              // alone.
              if (DataBreakpointConfigSelector.GetConfigType() == DataBreakpointConfigType.Simulator)
              {
                service.AddSimulatorBreakpoint(databreakpointExpression, DataBreakpointAccessMode.WriteOnly, size);
              }
              else
              {
                service.AddBreakpoint(databreakpointExpression, DataBreakpointAccessMode.WriteOnly);
              }
            }
          }
        }
        else
        {
          System.Windows.MessageBox.Show("Unable to Add Databreakpoint for the selected code", "Add Databreakpoint", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand); 
        }
      }
    }

    /// <summary>
    /// Shows the new-breakpoint dialog and adds the result. Missing services throw
    /// InvalidOperationException. A failure while adding is shown in a message box instead of
    /// reaching the menu command.
    /// </summary>
    private static void AddNewDatabreakpoint()
    {
      // Get the service for showing the new databreakpoint dialog
      IDataBreakpointDialogService dataBreakpointDialogService = ATServiceProvider.GetService<SDataBreakpointDialogService, IDataBreakpointDialogService>();
      if (dataBreakpointDialogService == null)
      {
        throw new InvalidOperationException("Unable to resolve IDataBreakpointDialogService");
      }

      DataBreakpointConfig databreakpointconfig = dataBreakpointDialogService.ShowDataBreakpointDialog();

      if (databreakpointconfig == null)
      {
        // Dialog not opened or it was cancelled
        return;
      }

      // Get the databreakpoint service
      IDataBreakpointService dataBreakpointService = ATServiceProvider.DataBreakpointService;
      if (dataBreakpointService == null)
      {
        throw new InvalidOperationException("Unable to resolve IDataBreakpointService");
      }

      try
      {
        // Add databreakpoint
        dataBreakpointService.AddBreakpoint(databreakpointconfig);
      }
      catch (Exception ex)
      {
        dataBreakpointDialogService.ShowMessageBox(ex.Message, "Failed to Add Data Breakpoint", MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    /// <summary>
    /// Turns the text into an expression naming the memory to watch. Returns false when no usable
    /// size or type is found.
    /// </summary>
    private bool GetValidDatabreakpointFromSelectedText(string text, out string breakpointExpression, out uint size)
    {
      breakpointExpression = string.Empty;
      size = 0;
      bool isAddress;
      var xSymInfo = ExpressionUtils.GetSymbolInfo(text, out isAddress);

      // For an address, the size comes from the debugger. For example, text buf evaluates
      // sizeof(buf), and a size of zero rejects the text.
      if (isAddress) //if selected text is an address
      {
        //Evaluate Size of the databreakpoint               
        size = (uint)ExpressionUtils.Evaluate("sizeof(" + text + ")");
        if(size <= 0)
        {
          return false;
        }
        // A name containing * means the text already denotes an address and is used as is.
        // Otherwise it is prefixed, so buf becomes &buf. With no symbol name the expression stays
        // empty, true is still returned, and the caller adds nothing.
        if (xSymInfo != null && !string.IsNullOrEmpty(xSymInfo.Name))
        {
          breakpointExpression = xSymInfo.Name.Contains("*") ? text : "&" + text;
        }
        
        return true;
      }

      if (xSymInfo != null)
      {
        // Here the size comes from the symbol info rather than from sizeof.
        var typeClass = (TypeClass)xSymInfo.TypeClass;
        size = (uint)xSymInfo.Size;

        switch (typeClass)
        {
          // Value types are watched at their own storage, so their address is taken: count becomes
          // &count.
          case TypeClass.Cardinal:
          case TypeClass.Integer:
          case TypeClass.Real:
          case TypeClass.Array:
          case TypeClass.Composite:
          case TypeClass.Enumeration:
            breakpointExpression = "&" + text;
            return true;
          // A pointer's value is already an address, so the text is used unchanged.
          case TypeClass.Pointer:
            breakpointExpression = text;
            return true;
          // Any other type class is rejected.
          default:
            return false;
        }
      }
      return false;
    }
   /// <summary>
   /// This function returns the word at the cursor when no text selected  in the IDE
   /// </summary>
   /// <returns>Current text at the cursor when there is no selected text</returns>

    private string GetCurrentTextFromTheCursor()
    {
      var dte = GetService(typeof(SDTE)) as DTE;

      if (dte != null && dte.ActiveDocument != null)
      {
        var sel = dte.ActiveDocument.Selection as TextSelection;

        if (sel != null)
        {
          // The end line is exclusive, so only the cursor's line is read.
          string text = sel.ActivePoint.CreateEditPoint().GetLines(sel.ActivePoint.Line, sel.ActivePoint.Line + 1);
          // A word is a run of letters, digits and underscores, which covers C identifiers and
          // numbers.
          var regex = new System.Text.RegularExpressions.Regex("([a-zA-Z0-9_]+)");
          for (var m = regex.Match(text); m.Success; m = m.NextMatch())
          {
            // Match.Index is 0-based and LineCharOffset is 1-based, hence the +1. For example,
            // count at index 4 gives valStart 5 and valEnd 10, so only cursor offsets 6 to 9
            // select it.
            int valStart = m.Index + 1;
            int valEnd = valStart + m.Value.Length;
            int cursorPos = sel.ActivePoint.LineCharOffset;
            if (cursorPos > valStart && cursorPos < valEnd)
            {
              return m.Value;
            }
          }
        }
      }

      // No document, no text selection or no word at the cursor yields an empty string.
      return string.Empty;
    }
    
    /// <summary>
    /// This function returns the selected text in the IDE. Or returns current text at cursor when there is no selected text
    /// </summary>
    /// <returns>Returns selected text in the IDE. Or returns current text at cursor when there is no selected text</returns>
    private string GetSelectedText()
    {
      var dte = GetService(typeof(SDTE)) as DTE;

      if (dte != null && dte.ActiveDocument != null)
      {
        var sel = dte.ActiveDocument.Selection as TextSelection;

        if (sel != null)
        {
          // A non-empty selection takes precedence over the word at the cursor.
          if (!string.IsNullOrEmpty(sel.Text))
          {
            return sel.Text;
          }
          
          return GetCurrentTextFromTheCursor();
        }
      }

      return string.Empty;
    }
    #endregion
  }
}
