/*
 * Hosts the data breakpoint list in a Visual Studio tool window. The constructor builds the
 * control and gives it a view model wired to the data breakpoint service, the dialog service, a
 * dispatcher and the DTE. Once the frame exists, OnToolWindowCreated registers an F1 help keyword
 * for the window.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using ObvaFen.Services;

using EnvDTE;


namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
  [Guid("b80cea6a-00f7-4f7c-960f-165d1e5192b5")]
  public class DataBreakpointToolWindow : ToolWindowPane
  {
    #region Construction

    public DataBreakpointToolWindow()
        : base(null)
    {
      this.Caption = Resources.ToolWindowTitle;
      BitmapResourceID = 301;
      BitmapIndex = 0;

      var databreakpointControl = new DataBreakpointControl();
      IDataBreakpointService breakpointService = ATServiceProvider.DataBreakpointService;
      IDataBreakpointDialogService breakpointDialogService = ATServiceProvider.GetService<SDataBreakpointDialogService, IDataBreakpointDialogService>();
      // Each service is resolved once, when the pane is constructed.
      databreakpointControl.DataContext = new DataBreakpointControlViewModel(breakpointService, breakpointDialogService, new DataBreakpointControlDispatcher(), ATServiceProvider.GetService<SDTE, DTE>());
      Content = databreakpointControl;
    }

    #endregion

    #region Overrides

    public override void OnToolWindowCreated()
    {
      base.OnToolWindowCreated(); // Note: Do not remove this line.

      object windowProperty;
      //Get Window Frame
      ((IVsWindowFrame)Frame).GetProperty((int)__VSFPROPID.VSFPROPID_ViewHelper, out windowProperty);
      // The view helper is used only when it implements IVsUserContext. The attribute is
      // registered for F1 lookup, and SetDirty(1) marks the context as changed.
      if (windowProperty != null && windowProperty is IVsUserContext)
      {
        IVsUserContext userContext = (IVsUserContext)windowProperty;
        userContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", "Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint.toolwindow");
        userContext.SetDirty(1);
      }
    }
    #endregion
  }
}
