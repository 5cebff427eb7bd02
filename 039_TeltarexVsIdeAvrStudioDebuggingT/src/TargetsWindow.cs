namespace Teltarex.VsIde.AvrStudio.Debugging.TargetView {
	using System;
	using System.Runtime.InteropServices;
	using System.Windows;
	using System.Windows.Controls;
	using Microsoft.VisualStudio.Shell;
	using global::ObvaFen.Services;
	using Teltarex.VsIde.AvrStudio.Services.TargetService;

	/// <summary>
	/// The Targets tool window: the connected tools and the self-test of the selected one.
	/// </summary>
	[Guid("5b0d6b0e-2f6d-4d47-9d1a-6a3c41f0b8d2")]
	public class TargetsWindow : ToolWindowPane {
		private readonly ITargetService targetService;
		private readonly ListBox tools = new ListBox();
		private readonly System.Windows.Forms.ContextMenuStrip menu = new System.Windows.Forms.ContextMenuStrip();

		public TargetsWindow() : base(null) {
			Caption = "Targets";
			targetService = ATServiceProvider.GetService<STargetService, ITargetService>();
			menu.Items.Add("Self test...", null, (s, e) => ShowSelfTest());
			tools.MouseRightButtonUp += (s, e) => ShowMenu();
			Content = tools;
			Refresh();
			if (targetService != null) {
				targetService.AddTargetsChangedEventHandler((s, e) => tools.Dispatcher.BeginInvoke(new Action(Refresh)));
			}
		}

		/// <summary>
		/// Lists the tools the target service knows.
		/// </summary>
		internal void Refresh() {
			tools.ItemsSource = targetService == null ? null : targetService.GetTools();
			tools.DisplayMemberPath = "Name";
		}

		/// <summary>
		/// Shows the selected tool's context menu with the items of the hooks that match its name.
		/// </summary>
		private void ShowMenu() {
			var item = tools.SelectedItem as IKnownTool;
			if (item == null) {
				return;
			}
			foreach (IToolHook hook in StudioInterface.singleton.GetToolHooks(item.Name)) {
				hook.ToolMenuShowing(item.ToolSdk, menu);
			}
			menu.Show(System.Windows.Forms.Cursor.Position);
		}

		private void ShowSelfTest() {
			var item = tools.SelectedItem as IKnownTool;
			if (item == null) {
				return;
			}
			var window = new Window { Title = "Self test", SizeToContent = SizeToContent.WidthAndHeight, Content = new SelfTestDialog(item) };
			window.ShowDialog();
		}
	}
}
