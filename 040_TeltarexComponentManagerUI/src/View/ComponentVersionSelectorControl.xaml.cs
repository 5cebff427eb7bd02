/*
 * Code-behind for a version selector dialog. Init binds the view model and closes the dialog with
 * its accept or cancel result. Opening the drop-down runs the view model's populate-versions
 * command when that command can execute.
 */
using System;
using Teltarex.ComponentManagerUI.ViewModel;
using Microsoft.VisualStudio.PlatformUI;

namespace Teltarex.ComponentManagerUI.View
{
    /// <summary>
    /// Interaction logic for ComponentVersionSelectorControl.xaml
    /// </summary>
    public partial class ComponentVersionSelectorControl : DialogWindow
    {
        public ComponentVersionSelectorControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The view model's accept or cancel closes the dialog with that result.
        /// </summary>
        public void Init(ComponentVersionSelectorControlVM vm)
        {
            this.DataContext = vm;
            vm.ComponentVersionChangeAcceptStatusChanged += (sender, e) =>
            {
                // Setting DialogResult on a window that is not showing throws, so events raised
                // before the window is shown or after it closes are ignored.
                if (IsVisible)
                {
                    this.DialogResult = e.IsComponentVersionChangeAccepted;
                }
            };
        }

        /// <summary>
        /// Versions are loaded only when the list is opened.
        /// </summary>
        private void OnDropDownOpened(object sender, EventArgs e)
        {
            var vm = DataContext as ComponentVersionSelectorControlVM;
            if (vm != null && vm.PopulateVersionsCommand.CanExecute(null))
            {
                vm.PopulateVersionsCommand.Execute(null);
            }
        }
    }
}
