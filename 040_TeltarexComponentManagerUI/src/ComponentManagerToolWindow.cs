using System;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.ComponentManagerUI
{
   
    /// <summary>
    /// This class implements the tool window exposed by this package and hosts a user control.
    ///
    /// In Visual Studio tool windows are composed of a frame (implemented by the shell) and a pane, 
    /// usually implemented by the package implementer.
    ///
    /// This class derives from the ToolWindowPane class provided from the MPF in order to use its
    /// implementation of the IVsWindowPane interface.
    /// </summary>
    [Guid(GuidList.guidToolWindowPersistanceString)]
    public class ComponentManagerToolWindow : ToolWindowPane
    {
        /// <summary>
        /// Standard constructor for the tool window.
        /// </summary>
        public ComponentManagerToolWindow() :
            base(null)
        {
            // The caption uses the project active when the window is created and is not updated if
            // the active project changes later.
            Project project = ProjectHelper.GetActiveProject();
            if (project != null)
            {
                this.Caption = Resources.ToolWindowTitle + "  -  " + project.Name;
            }
            else
            {
                this.Caption = Resources.ToolWindowTitle;
            }
            // Set the bitmap resource. The first item in the bmp file is used
            this.BitmapResourceID = 301;
            this.BitmapIndex = 1;
        }
    }
}
