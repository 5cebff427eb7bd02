using System;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell;
using Teltarex.VsIde.AvrStudio.Utils.Windows;
using System.Windows;

namespace ObvaFen.Project.Arduino
{
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class ArduinoCommand
    {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 0x0100;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = new Guid("45969924-e274-4fa0-9d54-fc8e182a7032");

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly Package package;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArduinoCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        private ArduinoCommand(Package package)
        {
            if (package == null)
            {
                throw new ArgumentNullException("package");
            }

            this.package = package;

            // Without the menu command service the command is never registered, and no error is
            // raised.
            OleMenuCommandService commandService = this.ServiceProvider.GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (commandService != null)
            {
                var menuCommandID = new CommandID(CommandSet, CommandId);
                // CommandSet and CommandId must match the entry in the command table, or the menu
                // item never reaches this callback.
                var menuItem = new MenuCommand(this.MenuItemCallback, menuCommandID);
                commandService.AddCommand(menuItem);
            }
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static ArduinoCommand Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the service provider from the owner package.
        /// </summary>
        private IServiceProvider ServiceProvider
        {
            get
            {
                return this.package;
            }
        }

        /// <summary>
        /// Initializes the singleton instance of the command.
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        public static void Initialize(Package package)
        {
            // Each call replaces Instance with a new handler.
            ArduinoCommand.Instance = new ArduinoCommand(package);
        }

        /// <summary>
        /// Show the dialog for the Arduino library import
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            var f = new ArduinoLibraryImportUI();
            f.SetDteMainWindowAsOwner();
            // Blocks until the import dialog closes.
            f.ShowModal();
        }
    }
}
