/*
 * Code-behind for the data breakpoint list control. A double click on a list item runs the view
 * model's EditCommand, passing null, but only when the DataContext is a
 * DataBreakpointControlViewModel and the command reports it can execute.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Teltarex.VsIde.AvrStudio.Debugging.DataBreakpoint
{
  public partial class DataBreakpointControl : UserControl
  {
    #region Constructor

    public DataBreakpointControl()
    {
      InitializeComponent();
    }

    #endregion

    #region UI Callbacks

    //Handle double click event of the list item
    private void ListViewItemDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (DataContext != null)
      {
        var dataContext = DataContext as DataBreakpointControlViewModel;
        if (dataContext != null && dataContext.EditCommand.CanExecute(null))
        {
          dataContext.EditCommand.Execute(null);
        }
      }
    }

    #endregion
  }
}
