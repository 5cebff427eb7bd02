/*
 * Adds a communication-mode entry and a product web page entry to a tool's context menu, and opens
 * the matching dialog or page. ToolMenuShowing stores the tool and adds or removes the two items,
 * which are created once in the constructor. Tools for which IsPicKit4 or IsSnap is true are
 * judged by their CommModeProperties; all other tools are judged by KitModeProperties. The click
 * handlers read the stored tool, so they act on the tool whose menu was shown last.
 */
using System;
using System.Windows.Forms;
using System.Windows.Interop;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using EnvDTE;
using EnvDTE80;

namespace Teltarex.VsIde.AvrStudio.Debugging.TargetView
{
	public class KitModeToolHook : IToolHook
	{
		private readonly DTE dte;
		/// <summary>
		/// Set on every ToolMenuShowing call and read by both click handlers.
		/// </summary>
		private ToolSDK tool;
		private readonly ToolStripMenuItem kitModeToolStripMenuItem;
		private readonly ToolStripMenuItem onlineNavigateItem;

		public KitModeToolHook(DTE dte)
		{
			this.dte = dte;

			this.kitModeToolStripMenuItem = new ToolStripMenuItem("Communication mode", null, (sender, args) => ShowKitModeSelectWindow());
			this.onlineNavigateItem = new ToolStripMenuItem("Product webpage", null, (sender, args) => NavigateToMbedPage());
		}


		#region IToolHook implementation
		public void ToolEvent(ToolSDK t, string theEvent)
		{
		}


		public void ToolMenuShowing(ToolSDK t, ContextMenuStrip menu)
		{
			tool = t;

			if (t.IsPicKit4() || t.IsSnap())
			{
				var commMode = t.GetCommModeProperties();
				if (commMode.Valid) // Only available on PK4 and SNAP kits
				{
					// In this branch both items are enabled whenever the properties are valid;
					// CanSwitchMode is not consulted.
					kitModeToolStripMenuItem.Enabled = onlineNavigateItem.Enabled = true;
					// The items are shared across calls, so the Contains checks stop repeated menu
					// openings from adding the same item twice.
					if (!menu.Items.Contains(kitModeToolStripMenuItem))
					{
						menu.Items.Add(kitModeToolStripMenuItem);
					}

					if (commMode.ProdUri != null)
					{
						if (!menu.Items.Contains(onlineNavigateItem))
						{
							menu.Items.Add(onlineNavigateItem);
						}
					}
					else
					{
						menu.Items.Remove(onlineNavigateItem);
					}
				}
				else
				{
					// Hide kit mode UI
					if (menu.Items.Contains(kitModeToolStripMenuItem))
					{
						menu.Items.Remove(kitModeToolStripMenuItem);
					}

					if (menu.Items.Contains(onlineNavigateItem))
					{
						menu.Items.Remove(onlineNavigateItem);
					}
				}
			}
			else
			{
				var kitMode = t.GetKitModeProperties();
				if (kitMode.Valid)
				{
					if (!menu.Items.Contains(kitModeToolStripMenuItem))
					{
						menu.Items.Add(kitModeToolStripMenuItem);
					}

					if (kitMode.MBedKitUri != null)
					{
						if (!menu.Items.Contains(onlineNavigateItem))
						{
							menu.Items.Add(onlineNavigateItem);
						}
					}
					else
					{
						menu.Items.Remove(onlineNavigateItem);
					}
				}
				else
				{
					// Hide kit mode UI
					if (menu.Items.Contains(kitModeToolStripMenuItem))
					{
						menu.Items.Remove(kitModeToolStripMenuItem);
					}

					if (menu.Items.Contains(onlineNavigateItem))
					{
						menu.Items.Remove(onlineNavigateItem);
					}
				}

				// CanSwitchMode enables or disables both items, the web-page item included.
				if (kitMode.CanSwitchMode)
				{
					kitModeToolStripMenuItem.Enabled = true;
					onlineNavigateItem.Enabled = true;
				}
				else
				{
					kitModeToolStripMenuItem.Enabled = false;
					onlineNavigateItem.Enabled = false;
				}
			}
		}
		#endregion

		private void NavigateToMbedPage()
		{
			// The URL is read again when the item is clicked, not taken from the values seen when
			// the menu was built.
			var url = tool.IsPicKit4() || tool.IsSnap() ? tool.GetCommModeProperties().ProdUri : tool.GetKitModeProperties().MBedKitUri;

			// new Uri requires an absolute URL and throws otherwise; the escaped AbsoluteUri is
			// quoted so it passes as one argument to the View.WebBrowser command.
			dte.ExecuteCommand("View.WebBrowser", $"\"{new Uri(url).AbsoluteUri}\"");
		}

		private void ShowKitModeSelectWindow()
		{
			// The same IsPicKit4/IsSnap test as in ToolMenuShowing chooses the window; ShowDialog
			// blocks until that window closes.
			if (tool.IsPicKit4() || tool.IsSnap())
			{
				var kpDialog = new CommModeWindow(tool);
				kpDialog.ShowDialog();
			}
			else
			{
				var kpDialog = new KitModeWindow(tool);
				kpDialog.ShowDialog();
			}
		}
	}
}
