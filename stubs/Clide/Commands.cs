// Stand-in for the shell automation library (outside code, not served by any registry): menu
// commands declared by a class and added to the package's menus by the host.
using System;
using System.ComponentModel.Design;
using System.Linq;
using Microsoft.VisualStudio.Shell;

namespace Clide.Commands
{
    /// <summary>The menu command (group GUID and id) that the class handles.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class CommandAttribute : Attribute
    {
        public CommandAttribute(string groupId, int commandId)
        {
            GroupId = new Guid(groupId);
            CommandId = commandId;
        }

        public Guid GroupId { get; private set; }

        public int CommandId { get; private set; }
    }

    public interface IMenuCommand
    {
        bool Enabled { get; set; }

        bool Visible { get; set; }
    }

    public interface ICommandExtension
    {
        string Text { get; }

        void Execute(IMenuCommand command);

        void QueryStatus(IMenuCommand command);
    }

    internal static class CommandRegistrar
    {
        /// <summary>Adds each command class of the loaded assemblies to the package's menu service.</summary>
        public static void Register(DevEnv devEnv, IServiceProvider package)
        {
            var menus = package.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
            if (menus == null)
                return;

            foreach (var extension in devEnv.ServiceLocator.GetAllInstances<ICommandExtension>())
            {
                var attribute = (CommandAttribute)extension.GetType().GetCustomAttributes(typeof(CommandAttribute), false).Single();
                var command = new OleMenuCommand((s, e) => extension.Execute(new MenuCommand((OleMenuCommand)s)),
                    new CommandID(attribute.GroupId, attribute.CommandId)) { Text = extension.Text };
                command.BeforeQueryStatus += (s, e) => extension.QueryStatus(new MenuCommand((OleMenuCommand)s));
                menus.AddCommand(command);
            }
        }

        private class MenuCommand : IMenuCommand
        {
            private readonly OleMenuCommand command;

            public MenuCommand(OleMenuCommand command)
            {
                this.command = command;
            }

            public bool Enabled { get => command.Enabled; set => command.Enabled = value; }

            public bool Visible { get => command.Visible; set => command.Visible = value; }
        }
    }
}
