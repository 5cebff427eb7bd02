/*
 * Component manager page for one project. The constructor takes the component manager from the
 * pack service and builds a version change manager around it. That manager's approver tracks
 * user-modified files by content hash, backs files up and confirms through a GUI dialog; its
 * version choice comes from the modal selector. A ComponentManagerControlVM over both becomes the
 * DataContext. Loading hands the page's data-changed event to the view model, unloading
 * unsubscribes the view model from component events, and the help command opens an F1 topic.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Teltarex.ComponentManagerUI.ViewModel;
using ObvaFen.Services.Pack;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Utils;
using EnvDTE;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using ObvaFen.Services;

namespace Teltarex.ComponentManagerUI.View
{
	/// <summary>
	/// Interaction logic for ComponentManagerControl.xaml
	/// </summary>
	public partial class ComponentManagerControl : UserControl
	{

        public event EventHandler ComponentSettingsPageDataChanged;

        public ComponentManagerControl (IProjectHandle projectHandle)
		{
			this.InitializeComponent();
		    IProjectComponentManager projectComponentManager = ATServiceProvider.PackService.GetProjectComponentManager(projectHandle);
            var componentVersionChangeApprover = new ComponentVersionChangeApprover(
			    new ProjectComponentModificationTracker(projectHandle,
			        FileContentHashCalculator.GetHasher()), new FileBackupHandler(projectHandle), new GuiComponentInfoDisplayManager(projectComponentManager, "Confirm Switch Pack Version", "User modified files are displayed under the component.", "ComponentVersionSwitch", ""), false);

            var componentVersionChangeManager = new ComponentVersionChangeManager(projectHandle, projectComponentManager, new GuiComponentVersionDisplayManager(projectComponentManager), componentVersionChangeApprover);
            DataContext = new ComponentManagerControlVM(projectComponentManager, componentVersionChangeManager);

            // The event's delegate is read when Loaded fires, so only handlers added to
            // ComponentSettingsPageDataChanged before then reach the view model.
            Loaded += ComponentManagerControl_Loaded;

            Unloaded += (object sender, System.Windows.RoutedEventArgs args) =>
            {
                (this.DataContext as ComponentManagerControlVM).UnSubcribeToComponentEvents();
            };
        }

        void ComponentManagerControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            (this.DataContext as ComponentManagerControlVM).SetDataChangedEventContext(ComponentSettingsPageDataChanged);
        }

		private void HelpCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ObvaFen.Utilities.Shell.ShellServices.Help().DisplayTopicFromF1Keyword("Teltarex.ComponentManagerUI.View.ComponentOptions");
			// Marking the command handled stops it from routing further up the element tree.
			e.Handled = true;
		}
	}
}
