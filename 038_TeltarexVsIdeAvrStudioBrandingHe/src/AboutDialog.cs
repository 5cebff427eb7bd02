/*
 * Builds the About window in code: a header with the product name and version, a list of installed
 * components on the left, an info panel on the right and an OK button. The list holds the three
 * built-in component infos followed by those the registrar returns. Changing the selection swaps
 * the panel to the chosen entry's info control.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.VisualStudio.PlatformUI;
using Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo;
using Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.AvrSoftwareFrameworkInfo;
using Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.AvrToolchainInfo;
using Teltarex.VsIde.AvrStudio.Branding.HelpAbout.InstalledComponentInfo.PackageInfo;

namespace Teltarex.VsIde.AvrStudio.Branding.HelpAbout
{
    /// <summary>
    /// Help > About: the product and its version, the installed components (toolchains, framework,
    /// packages and the registered extensions) and the info panel of the selected one.
    /// </summary>
    public class AboutDialog : DialogWindow
    {
        public AboutDialog()
        {
            Title = "About " + Utils.Branding.ProductName;
            Width = 640;
            Height = 420;

            var components = new List<IInstalledComponentInfo>
            {
                new AvrToolchainInstalledComponentInfo(),
                new AsfInstalledComponentInfo(),
                new PackagesInstalledComponentInfo()
            };
            // Appended after the built-in three, which therefore stay at the top.
            components.AddRange(InstalledComponentInfoRegistrar.GetRegisteredComponents());

            var header = new TextBlock { Text = Utils.Branding.ProductName + " " + Utils.Branding.Version, Margin = new Thickness(0, 0, 0, 5) };
            var list = new ListBox { ItemsSource = components, DisplayMemberPath = "Name", Width = 200 };
            var panel = new ContentControl { Margin = new Thickness(5, 0, 0, 0) };
            // Nothing is selected at first, so the panel stays empty until an entry is picked.
            list.SelectionChanged += (s, e) =>
            {
                var selected = list.SelectedItem as IInstalledComponentInfo;
                panel.Content = selected == null ? null : selected.ComponentInfoControl;
            };
            // IsDefault and IsCancel let both Enter and Escape press OK.
            var ok = new Button { Content = "OK", IsDefault = true, IsCancel = true, Width = 75, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 5, 0, 0) };
            ok.Click += (s, e) => Close();

            var root = new DockPanel { Margin = new Thickness(10) };
            // A DockPanel fills the remaining space with its last child, so panel is added last
            // without a dock. Header and OK are added before list so that they span the full
            // width.
            DockPanel.SetDock(header, Dock.Top);
            DockPanel.SetDock(ok, Dock.Bottom);
            DockPanel.SetDock(list, Dock.Left);
            root.Children.Add(header);
            root.Children.Add(ok);
            root.Children.Add(list);
            root.Children.Add(panel);
            Content = root;
        }
    }
}
