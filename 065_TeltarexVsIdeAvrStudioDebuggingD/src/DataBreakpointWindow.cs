/*
 * Modal dialog for a data breakpoint that closes with a true DialogResult when its view model
 * raises OnOk. RegisterEvents must run after DataContext is set to a
 * DataBreakpointWindowViewModel, or nothing is subscribed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.VisualStudio.PlatformUI;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint 
{
  public partial class DataBreakpointWindow : DialogWindow
  {
    #region Constructor

    public DataBreakpointWindow()
    {
      InitializeComponent();
    }

    #endregion

    #region Methods

    public void RegisterEvents()
    {
      var databreakpointViewModel = DataContext as DataBreakpointWindowViewModel;
      if (databreakpointViewModel != null)
      {
        databreakpointViewModel.OnOk += OnOk;
      }      
    }

    void OnOk(object sender, EventArgs eventArgs)
    {
      DialogResult = true;
      Close();
    }

    #endregion
  }
}
