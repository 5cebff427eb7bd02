using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Teltarex.AVRStudio.StartPage;
using ObvaFen.Internal;
using ObvaFen.Services;
using ObvaFen.UI.Wizard;
using ObvaFen.UI.Wizard.ViewModels;
using ObvaFen.Utilities.Shell;
using Teltarex.VsIde.AvrStudio.Utils;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.VSHelp;
using Microsoft.Win32;

using Process = System.Diagnostics.Process;
using DialogButton = ObvaFen.Services.DialogButton;

namespace Teltarex.VsIde.AvrStudio.Branding.AvrStartPage
{
	internal static class GuidList
	{
		/// <summary>
		/// Must equal the Guid attribute on AvrStartPagePackage, because the shell identifies the
		/// package by this value.
		/// </summary>
		public const string guidAvrStartPagePkgString = "d1cd271c-fcb2-48ed-b5a4-ae55ec885c9e";

		public const string guidAvrStartPageCmdSetString = "649cf243-e5e1-4513-8f48-f1f0cb00b1dd";

		/// <summary>
		/// Parsed once from the string above, so the string and Guid forms of the command set
		/// always agree.
		/// </summary>
		public static readonly Guid guidAvrStartPageCmdSet = new Guid(guidAvrStartPageCmdSetString);
	};

	/// <summary>
	/// Converter to convert string with parameters to the appropriate string reflecting branding 
	/// </summary>
    public class ProductNameConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts the specified value to the appropriate string reflecting branding project name
        /// </summary>
        /// <param name="value"> value to be converted </param>
        /// <param name="targetType"> target type </param>
        /// <param name="parameter"> culture parameter </param>
        /// <param name="culture"> culture parameter </param>
        /// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            // Only a ReadOnlyCollection<XmlNode> is rewritten. Any other value is returned
            // untouched.
            ReadOnlyCollection<XmlNode> xnCollection = value as ReadOnlyCollection<XmlNode>;
            if(xnCollection != null)
            {
                // Go through all nodes in collection looking for whatever matches our criteria
                foreach(XmlNode node in xnCollection)
                {
                    // The leading "//" searches the owner document from its root, not just this
                    // node's subtree, so every node in the collection rescans the whole document.
                    // Only elements with a direct text child containing a placeholder match.
                    const string xpathpattern = @"//*[text()[contains(.,'{Installation:')]]";
                    XmlNodeList properties = node.SelectNodes(xpathpattern);

                    // Go through all nodes in collection matching this xpath specification
                    if (properties != null)
                    {
                        foreach (XmlNode xnRowRoot in properties)
                        {
                            // Setting InnerText replaces all children of the element with one text
                            // node. The nodes are changed in place, so once the known placeholders
                            // are replaced, converting again changes nothing.
                            // "{Installation:Product}" includes its closing brace and never
                            // matches inside "{Installation:ProductName}", so the order of these
                            // replacements does not matter.
                            xnRowRoot.InnerText =
                                xnRowRoot.InnerText.Replace(
                                    "{Installation:Product}", Branding.ProductName);

                            xnRowRoot.InnerText =
                                xnRowRoot.InnerText.Replace(
                                    "{Installation:ProductName}", Branding.DisplayName);

                            xnRowRoot.InnerText =
                                xnRowRoot.InnerText.Replace(
                                    "{Installation:ProductNameAndVersion}", (Branding.DisplayName + Branding.Version));

                            // Example: DisplayName "Name" and Version 7.0 give "Name 7".
                            xnRowRoot.InnerText =
                                xnRowRoot.InnerText.Replace(
                                    "{Installation:ProductNameAndMajorVersion}", (Branding.DisplayName + ' ' + Branding.Version.Major));

                            xnRowRoot.InnerText =
                                xnRowRoot.InnerText.Replace(
                                    "{Installation:Version}", Branding.Version.ToString(2));

                            // This placeholder takes the isolated shell version string, not
                            // Branding.Version.Major.
                            xnRowRoot.InnerText = xnRowRoot.InnerText.Replace(
                                  "{Installation:MajorVersion}",
                                  Branding.IsolatedShellVersion);
                        }
                    }
                }
            }
            // Returns the same collection instance; the substitution lives in the XML nodes
            // themselves.
            return value;
        }

        /// <summary>
        /// Converts the specified value to the appropriate string back
        /// </summary>
        /// <param name="value"> value to be converted </param>
        /// <param name="targetType"> target type </param>
        /// <param name="parameter"> culture parameter </param>
        /// <param name="culture"> culture parameter </param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

	#region ProjectImageButton
    ///<summary>
    /// Image button class extends visual studio command.
    ///</summary>
    public class ProjectImageButton : Microsoft.VisualStudio.PlatformUI.ImageButton
    {
        /// <summary>
        /// Prompt shown when a project button is clicked during a debug session.
        /// </summary>
        public const string message = "Do you want to stop debugging?";
        private bool _hasAsf;
        /// <summary>
        /// Starts container initialization
        /// </summary>
        /// <param name="e" />
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }
        /// <summary>
        /// Initializes a new instance of the ProjectImageButton class.
        /// </summary>
        public ProjectImageButton()
            : base()
        {
            // The visibility check waits for Loaded, when the Uid from markup is set.
            Loaded += new RoutedEventHandler(ProjectImageButton_Loaded);
        }

        /// <summary>
        /// Initial visibility checking for ProjectImageButton,
        /// it enabled for control with "NewExampleProjectButton" uid and 
        /// if ASF explorer found
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProjectImageButton_Loaded(object sender, RoutedEventArgs e)
        {
            DTE dte = ShellServices.DTE();
            // A failing GetObject call is swallowed. This leaves _hasAsf as it was, which is false
            // on the first load.
            try
            {
                if (dte != null)
                {
                    _hasAsf = dte.GetObject("AsfExampleProjectSelection.Automation") != null;
                }
            }
            catch (Exception)
		    {
            }

            // This only ever shows the button and never hides it. Other buttons keep the
            // visibility their markup gives them.
            if (_hasAsf && Uid == "NewExampleProjectButton")
            {
                Visibility = Visibility.Visible;
            }
        }		
		
        /// <summary>
        /// Called when button command is invoked by the user
        /// </summary>
        protected override void OnClick()
        {
			try
			{
				DTE dte = ShellServices.DTE();
				if(dte != null)
				{
					// Run mode and break mode both count as a debug session; design mode skips the
					// prompt.
					if (dte.Debugger.CurrentMode == dbgDebugMode.dbgRunMode ||
						 dte.Debugger.CurrentMode == dbgDebugMode.dbgBreakMode)
					{
						IDialogService dialogService = ATServiceProvider.DialogService;
						if (dialogService != null)
						{
							object result = dialogService.ShowDialog(
								 null,
								 message,
								 ATServiceProvider.StudioInfoService.DisplayName,
								 DialogButtonSet.YesNo,
								 DialogIcon.Information,
								 DialogButton.Yes);

							if (result == DialogButton.Yes)
							{
								// Stop(true) waits until the debugger has left the session before
								// returning, so the base command runs with debugging ended.
								dte.Debugger.Stop(true);
							}
						}
					}
				}
				// Runs whatever the answer, and also when there is no DTE or no dialog service.
				base.OnClick();
			}
			catch (Exception certainException)
			{
				// Exceptions from the prompt, from stopping the debugger or from the base command
				// are reported as status, not rethrown.
				ATServiceProvider.StatusService.ReportStatus(new Status(
					   1100,
					   StatusSeverity.Error,
					   "Unable to open/create a project when debugging is in progress",
					   certainException));
			}
        }
	}
	#endregion // ProjectImageButton

	/// <summary>
	/// This is the class that implements the package exposed by this assembly.
	/// The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell.
	/// This package uses the helper classes defined inside the Managed Package Framework
	/// (MPF) to do it: it derives from the Package class that provides the implementation of
	/// the IVsPackage interface and uses the registration attributes to register itself with
	/// the shell.
	/// </summary>
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]			// Info on this package for Help/About
	[ProvideService(typeof(SStartPageMRUList))]
	[Guid(GuidList.guidAvrStartPagePkgString)]
	public sealed class AvrStartPagePackage : Package
	{
		/// <summary>
		/// Default constructor of the package.
		/// Inside this method you can place any initialization code that does not require 
		/// any Visual Studio service because at this point the package object is created but 
		/// not sited yet inside Visual Studio environment. The place to do all the other 
		/// initialization is the Initialize method.
		/// </summary>
		public AvrStartPagePackage()
		{
			// Runs before the package is sited, so nothing here may depend on shell services.
			Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
			IServiceContainer serviceContainer=(IServiceContainer)((IServiceProvider)this);
            ServiceCreatorCallback createService = new ServiceCreatorCallback(CreateService);
            // Promote is true, so the service goes into the shell's global container and other
            // packages can query SStartPageMRUList. The callback defers creation until the first
            // request.
            serviceContainer.AddService(typeof(SStartPageMRUList), createService, true);
		}

		/////////////////////////////////////////////////////////////////////////////
		// Overriden Package Implementation

		#region Package Members

		/// <summary>
		/// Initialization of the package; this method is called right after the package is sited, so this is the place
		/// where you can put all the initialization code that rely on services provided by VisualStudio.
		/// </summary>
		protected override void Initialize()
		{
			Trace.WriteLine (string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
			base.Initialize();
		}
        #endregion

        /// <summary>
        /// Returns the shared static list for SStartPageMRUList and null for any other type.
        /// </summary>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            object service = null;
            if(typeof(SStartPageMRUList) == serviceType)
            {
                // This is the same instance the list box uses, so service callers and the start
                // page act on one list.
                service = StartPageMRUListBox.MruList;
            }
            return service;
        }
    }
	#region StartPageMRUListBox
	/// <summary>
    /// Wrapper implementation for VS internal implementation of MRUListbox 
    /// </summary>
    /// <returns></returns>
	public class StartPageMRUListBox : MruListBox
	{
        #region CommandBindingMethods
        /// <summary>
        /// Lazily created recent projects list.
        /// </summary>
        private static Lazy<AVRStudio.StartPage.MruList> _mruList = new Lazy<AVRStudio.StartPage.MruList>();

        #endregion

        internal static IStartPageMRUList MruList
        {
            get
            {
                // First access builds the list, which blocks on a synchronous UI-thread call to
                // fetch the shell's internal list. Lazy's default mode allows only one
                // construction across threads.
                return _mruList.Value;
            }
        }

        /// <summary>
        /// Replaces the command binding for opening an MRU item.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The base class's binding must be removed first, or both handlers would run for
            // OpenMruItem. The break is required because the foreach would throw on its next step
            // after the collection changes.
            foreach (CommandBinding commandBinding in this.CommandBindings)
            {
                if (commandBinding.Command == OpenMruItem)
                {
                    this.CommandBindings.Remove(commandBinding);
                    break;
                }
            }
            this.CommandBindings.Add(new CommandBinding(OpenMruItem, new ExecutedRoutedEventHandler(this.OpenMruItemExecuted)));
        }

        #region
        /// <summary>
        /// Event handler for openMRU item event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenMruItemExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            IVsUIDataSource dataSource = null;
            ListBoxItem listBoxItem = null;
            // Walk up from the element that raised the command to the ListBoxItem owned by this
            // list, skipping items that belong to any nested ItemsControl.
            for (DependencyObject dependencyObject = e.OriginalSource as DependencyObject; dependencyObject != null; dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
            {
                listBoxItem = dependencyObject as ListBoxItem;
                if (listBoxItem != null && ItemsControl.ItemsControlFromItemContainer(listBoxItem) == this)
                {
                    dataSource = listBoxItem.Content as IVsUIDataSource;
                    break;
                }
            }
            // Fallbacks when no owning item was found: first the selected item, then the first
            // item.
            if (dataSource == null)
            {
                dataSource = (this.SelectedItem as IVsUIDataSource);
            }

            if (dataSource == null)
            {
                dataSource = (this.Items[0] as IVsUIDataSource);
            }
            IVsUIObject pVar;
            // "Path" holds the project or solution file path. An empty or non-string value makes
            // the command do nothing.
            dataSource.GetValue("Path", out pVar);
            object obj;
            pVar.get_Data(out obj);
            string text = obj as string;
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    // The missing-file prompt runs only when an item container was found; the
                    // fallback paths go straight to opening.
                    if (listBoxItem != null && !Exist(text))
                    {
                        this.RemoveItemFromMRUList(listBoxItem, text);
                    }
                    else
                    {
                        int result = 0;
                        IVsSolution solution = ATServiceProvider.GetService<SVsSolution, IVsSolution>();
                        String extn = String.Empty;
                        //check for file extn.
                        if (Path.HasExtension(text))
                        {
                            extn = Path.GetExtension(text);
                        }
                        // The extension is compared case-insensitively, so "App.ATSLN" opens as a
                        // solution. Everything else, including paths without an extension, goes
                        // through OpenProject.
                        if (String.Equals(extn, ".atsln", StringComparison.InvariantCultureIgnoreCase))
                        {
                            //if it is .atsln solution then proceed to open the solution
                            result = solution.OpenSolutionFile((uint)__VSSLNOPENOPTIONS.SLNOPENOPT_Silent, text);
                        }
                        else //it may be project. then proceed to project handling
                        {
                            result = OpenProject(text, solution);
                        }

                        // E_ABORT means the open was cancelled, so the entry is kept. Any other
                        // failure offers to remove it.
                        if (result != VSConstants.S_OK && VSConstants.E_ABORT != result)
                        {
                            this.RemoveItemFromMRUList(listBoxItem, text);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged, and the entry stays in the list.
                    Logger.LogWarning(1100, "Failed to open project from recent project list.", ex);
                }
            }
        }
        #endregion


        #region
        /// <summary>
        /// opens project or solution
        /// </summary>
        /// <param name="path"></param>
        /// <param name="solution"></param>
        /// <returns></returns>
        private int OpenProject(string path, IVsSolution solution)
        {
            int result = VSConstants.S_OK;
            // An empty project type GUID leaves the choice of project factory to the solution.
            Guid guidProjectTypePrecedence = Guid.Empty;
            IntPtr ppProject = IntPtr.Zero;

            //by default let us opening of project is possible
            bool allowToOpenProject = true;

            //check whether the solution is open or not. if so then close it and then open the project"
            object isSolutionOpen = null;
            solution.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionOpen, out isSolutionOpen);

            //the current solution name is also stored (we don'tneed absolute path or context guid.
            object currentActiveSolutionFile = null;
            solution.GetProperty((int)__VSPROPID.VSPROPID_SolutionFileName, out currentActiveSolutionFile);

            // Convert.ToBoolean(null) is false, so a missing property value counts as no open
            // solution.
            if (Convert.ToBoolean(isSolutionOpen))
            {
                // The open solution is closed before the project is opened. If closing fails, that
                // HRESULT is returned and no open is attempted.
                result = solution.CloseSolutionElement(1u, null, 0);

                //close the solution and then proceed to open the project. 
                if (result != VSConstants.S_OK)
                {
                    allowToOpenProject = false;
                    string messageInfo = "The current solution \"{0}\" cannot be closed. Hence did not attempt to open the project \"{1}\"";
                    messageInfo = string.Format(messageInfo, currentActiveSolutionFile, path);
                    Logger.LogError(1100, messageInfo);
                    //allow other projects to be opened.
                }
                else
                {
                    string messageInfo = "The current solution \"{0}\" is closed in order to open the project \"{1}\"";
                    messageInfo = string.Format(messageInfo, currentActiveSolutionFile, path);
                    Logger.LogInfo(messageInfo, 1100);
                }
            }

            //let us evaluate whether we are allowed to open the element.
            if (allowToOpenProject)
            {
                //create the new project in the solution
                result = solution.CreateProject(ref guidProjectTypePrecedence, path, null, null, (uint)__VSCREATEPROJFLAGS.CPF_OPENFILE, ref guidProjectTypePrecedence, out ppProject);
            }

            return result;
        }
        #endregion


        #region
        /// <summary>
        /// Checking for file existence
        /// </summary>
        /// <param name="path"> Path to file </param>
        /// <returns> True if file exists </returns>
        private static bool Exist(string path)
		{
			// FileInfo.Exists is false for a directory, so a path naming a folder counts as
			// missing.
			FileInfo info = new FileInfo(path);
			if (!info.Exists)
			{
				return false;
			}

			return true;
		}
        #endregion
        #region
        /// <summary>
        /// removed item from MRU List.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private int RemoveItemFromMRUList(ListBoxItem item, String path)
        {
            string delmessage = string.Format(Teltarex.AVRStudio.StartPage.Resources.RemoveMruItemMessage, path);
            IDialogService dialogService = ATServiceProvider.DialogService;
            if (dialogService != null)
            {
                object result = dialogService.ShowDialog(
                        null,
                        delmessage,
                        ATServiceProvider.StudioInfoService.DisplayName,
                        DialogButtonSet.YesNo,
                        DialogIcon.Question,
                        DialogButton.Yes);

                // Nothing is removed unless the user answers Yes. Every other path returns E_FAIL.
                if (result == DialogButton.Yes)
                {
                    IVsUIDispatch iface = this.ItemsSource as IVsUIDispatch;
                    if (iface != null)
                    {
                        // The index comes from the list box container and must match the data
                        // source order for RemoveCommandName to drop the right row.
                        int selectedIndex = this.ItemContainerGenerator.IndexFromContainer(item);

                        // This removes the entry from the shell's own list (posted to the UI
                        // thread). The Invoke below removes the row from the data source shown
                        // here.
                        MruList.Remove(path);

                        object otemp;
                        return iface.Invoke(MruListDataSourceSchema.RemoveCommandName, selectedIndex, out otemp);
                    }
                }
            }
            return VSConstants.E_FAIL;
        }
        #endregion
    }
	#endregion
}
