/*
 * Menu command that opens the profile dashboard. On execution it asks the store client to sign in,
 * and only when that returns true does it create the dashboard dialog with its view model through
 * the dialog factory. The dialog is shown modally and disposed afterwards. QueryStatus keeps the
 * command enabled and visible, and Text supplies its caption.
 */
using Clide;
using Clide.Commands;
using System.ComponentModel.Composition;

namespace Eldalor.DevStore.Client
{
    /// <summary>
    /// Shared creation policy means one instance serves every invocation of the command.
    /// </summary>
    [Command("7c598509-bfc4-4510-bf6e-8efa594ce487", 256)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class DashboardCommand : ICommandExtension
    {
        IDevEnv devEnv;
        readonly Clide.IMessageBoxService messageBoxService;
        IDevStoreClient devStore;
        Clide.IDialogWindowFactory dialogFactory;

        public DashboardCommand(IDevStoreClient devStore, Clide.IMessageBoxService messageBoxService, IDevEnv devEnv, Clide.IDialogWindowFactory dialogFactory)
        {
            Guard.NotNull(() => devStore, devStore);
            this.devEnv = devEnv;
            this.devStore = devStore;
            this.messageBoxService = messageBoxService;
            this.dialogFactory = dialogFactory;
        }

        public void Execute(Clide.Commands.IMenuCommand command)
        {            
            if (devStore.SignIn())
            {
                // The using block disposes the dialog once it closes, and the dialog's Dispose in
                // turn disposes a disposable view model.
                using (var dialog = dialogFactory.CreateDialog<TeltarexDashboardDialog, DashboardViewModel>(devEnv.ServiceLocator))
                {
                    dialog.ShowDialog();
                }

            }
        }

        public void QueryStatus(Clide.Commands.IMenuCommand command)
        {
            command.Enabled = command.Visible = true;
        }

        public string Text
        {
            get
            {
                return "Teltarex Gallery Profile...";
            }
        }
    }
}
