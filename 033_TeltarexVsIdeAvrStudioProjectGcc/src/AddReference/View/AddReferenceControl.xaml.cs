using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Teltarex.VsIde.AvrStudio.Project.Gcc.AddReference.View
{
	/// <summary>
	/// Represents the control for adding references.
	/// </summary>
	public partial class AddReferenceControl : UserControl
	{
		#region Fields

		/// <summary>
		/// Holds the parent window.
		/// </summary>
		private AddReferenceWindow parentWindow;

		#endregion

		/// <summary>
		/// Constructor of the class.
		/// </summary>
		public AddReferenceControl()
		{
			// The window casts this DataContext to ReferenceViewModel when it loads and saves, so
			// it must stay that type.
			InitializeComponent();
			this.DataContext = new ViewModel.ReferenceViewModel();
		}
		
		#region Setters

		/// <summary>
		/// Browse label press event handler.
		/// </summary>
		/// <param name="sender">Object from which the event is generated.</param>
		/// <param name="e">Mouse button arguments.</param>
		private void browselibs_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// parentWindow stays null until RegisterParent runs. The Browse button is shown only
			// after the Browse tab is clicked.
			if (this.parentWindow != null)
			{
				this.parentWindow.btnBrowse.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Toolchain label press event handler.
		/// </summary>
		/// <param name="sender">Object from which the event is generated.</param>
		/// <param name="e">Mouse button arguments.</param>
		private void toolslibs_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Toolchain entries are not picked from disk, so the Browse button is hidden here.
			if (this.parentWindow != null)
			{
				this.parentWindow.btnBrowse.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Project exists label press event handler.
		/// </summary>
		/// <param name="sender">Object from which the event is generated.</param>
		/// <param name="e">Mouse button arguments.</param>
		private void projlibs_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (this.parentWindow != null)
			{
				this.parentWindow.btnBrowse.Visibility = Visibility.Hidden;
			}
		}

		#endregion	
		
		/// <summary>
		/// Register a parent window.
		/// </summary>
		/// <param name="pWindow">Object representing the invoking window.</param>
		public void RegisterParent(AddReferenceWindow pWindow)
		{
			// Called from the window constructor before any reference data is loaded.
			this.parentWindow = pWindow;
		}
	}
}
