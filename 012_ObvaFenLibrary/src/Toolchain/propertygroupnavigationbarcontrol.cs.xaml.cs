/*
 * Shows a breadcrumb of property group names from the root down to NavigationTargetNode, with an
 * arrow image between each pair of names. Assigning the property rebuilds the bar immediately.
 */
using ObvaFen.Framework;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ObvaFen.Library.Toolchain
{
    /// <summary>
    /// Interaction logic for PropertyGroupNavigationBarControl.xaml
    /// </summary>
    internal partial class PropertyGroupNavigationBarControl : UserControl
    {
        private IToolchainConfigurationNode _navigationTargetNode;
        private BitmapImage _imageArrow;

        internal PropertyGroupNavigationBarControl()
        {
            this.InitializeComponent();
            // Loaded once and shared by every arrow the bar draws.
            this._imageArrow = new BitmapImage(new Uri("../../Resources/Arrow.png", UriKind.Relative));
        }

        internal IToolchainConfigurationNode NavigationTargetNode
        {
            get { return this._navigationTargetNode; }
            set
            {
                // Every assignment redraws, even when the value is unchanged.
                this._navigationTargetNode = value;
                this.DisplayNavigationBar();
            }
        }

        private void DisplayNavigationBar()
        {
            // A null target returns without clearing the panel, so the previous breadcrumb stays
            // visible.
            if (_navigationTargetNode != null)
            {
                this.panelNavigationBar.Children.Clear();
                IToolchainConfigurationNode toolchainConfigurationNode = this._navigationTargetNode;
                List<string> toolchainConfigurationNames = new List<string>();
                // Walks Parent links up to the root. Only nodes that are property groups
                // contribute a name, but other node types are still walked through.
                while (toolchainConfigurationNode != null)
                {
                    ToolchainConfigurationPropertyGroup propertyGroup = toolchainConfigurationNode as ToolchainConfigurationPropertyGroup;
                    if (propertyGroup != null)
                    {
                        toolchainConfigurationNames.Add(propertyGroup.Name);
                    }

                    toolchainConfigurationNode = toolchainConfigurationNode.Parent;
                }

                // Names were collected leaf-first, so reversing puts the root first. Example: C
                // under B under A is collected as [C,B,A] and shown as A, arrow, B, arrow, C.
                toolchainConfigurationNames.Reverse();
                for (int index = 0; index < toolchainConfigurationNames.Count; index++)
                {
                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = toolchainConfigurationNames[index];
                    textBlock.HorizontalAlignment = HorizontalAlignment.Left;
                    textBlock.VerticalAlignment = VerticalAlignment.Center;
                    textBlock.Margin = new Thickness(3, 0, 3, 0);
                    textBlock.SetValue(DockPanel.DockProperty, Dock.Left);

                    this.panelNavigationBar.Children.Add(textBlock);

                    // Add an arrow for all but the last element
                    if (index != toolchainConfigurationNames.Count - 1)
                    {
                        // With n names the bar holds n text blocks and n-1 arrows.
                        Image image = new Image();
                        image.Width = 16;
                        image.Height = 16;
                        image.Source = this._imageArrow;
                        image.SetValue(DockPanel.DockProperty, Dock.Left);

                        this.panelNavigationBar.Children.Add(image);
                    }
                }
            }
        }
    }
}
