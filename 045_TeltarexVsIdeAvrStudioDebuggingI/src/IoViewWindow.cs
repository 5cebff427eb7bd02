using ObvaFen.Services;
using ObvaFen.Services.Device;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
   /// <summary>
   /// This class implements the tool window exposed by this package and hosts a user control.
   ///
   /// In Visual Studio tool windows are composite objects: frame (implemented by <see cref="ToolWindowPane"/>), pane, and
   /// optional toolbar. Frames are used to host multiple panes/toolbars. It is a good practice to separate the parts of the tool window
   /// and hide optional toolbar using <see cref="ToolWindowPane.ToolBar"/> property. In the context of this package the <see cref="ToolWindowPane"/>
   /// is a frame that hosts a user control and a toolbar.
   ///
   /// <para>
   /// Optional toolbar for this window is hosted inside the user control. The mentioned toolbar is defined in the .vsct file (IoViewPackage resource).
   /// This toolbar is hosted inside IoView UserContorol. It is placed inside DockPanel in order to get "docking" behavior of a toolbar,
   /// like splitting toolbar into separate lanes and changing order.
   /// </para>
   /// </summary>
   [Guid("6274e2a3-19f9-4bc0-b790-7824e0932952")]
   public class IoViewWindow : ToolWindowPane
   {
      internal OleMenuCommandService mcs;

      /// <summary>
      /// Standard constructor for the tool window.
      /// </summary>
      public IoViewWindow() :
          base(null)
      {
         this.Caption = Resources.ToolWindowTitle;
         // This is the user control hosted by the tool window; Note that, even if this class implements IDispose, we are
         // not calling Dispose on this object. This is because ToolWindowPane calls Dispose on
         // the object returned by the Content property.
         this.BitmapResourceID = 301;
         this.BitmapIndex = 0;
         // This ID must match the toolbar defined for this command set in the package's command
         // table.
         this.ToolBar = new CommandID(GuidList.guidIoViewCmdSet, 0x1000);
         this.mcs = this.GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
         // The view is only constructed here. It is initialized in OnToolWindowCreated, once the
         // window has a frame and services.
         this.Content = new IoView(this);
      }



      /// <summary>
      /// Perform the final initialization of the tool window and inject the menu service for shortcut menus
      /// </summary>
      public override void OnToolWindowCreated()
      {
         base.OnToolWindowCreated();

         // The view receives only these five services; any other type requested through this
         // provider yields null.
         var spHelper = new ServiceProviderHelper();
         spHelper.RegisterService(typeof(SDeviceInfoService), this.GetService(typeof(SDeviceInfoService)));
         spHelper.RegisterService(typeof(STargetService), this.GetService(typeof(STargetService)));
         spHelper.RegisterService(typeof(DTE), this.GetService(typeof(DTE)));
         spHelper.RegisterService(typeof(SVsSolution), this.GetService(typeof(SVsSolution)));
         spHelper.RegisterService(typeof(SVsSolutionBuildManager), this.GetService(typeof(SVsSolutionBuildManager)));

         // Content is the IoView created in the constructor.
         var ioView = this.Content as IoView;
         ioView.Initialize(spHelper);
         ioView.InitializeF1(this.Frame as IVsWindowFrame);
      }

   }
}
