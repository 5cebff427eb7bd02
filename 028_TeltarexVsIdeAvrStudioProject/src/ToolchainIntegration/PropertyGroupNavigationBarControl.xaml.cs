/*
 * A WPF breadcrumb bar that shows the chain of toolchain property-group names leading to
 * NavigationTargetNode. Assigning the property rebuilds the bar. The code walks from the target up
 * through its parents, keeps the names of nodes that are ToolchainConfigurationPropertyGroup, and
 * reverses them so the outermost group comes first. It then lays them out left to right as
 * TextBlocks separated by arrow images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ObvaFen.Library.Toolchain;
using System.Windows.Controls.Primitives;
using System.Windows;
using ObvaFen.Services.Project;
using ObvaFen.Services;
using Microsoft.VisualStudio.Shell;

namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration
{
    /// <summary>
    /// Interaction logic for PropertyGroupNavigationBarControl.xaml
    /// </summary>
    public partial class PropertyGroupNavigationBarControl : UserControl
    {
        private IToolchainConfigurationNode _navigationTargetNode;
        private System.Windows.Media.Imaging.BitmapImage _imageArrow;
        public PropertyGroupNavigationBarControl()
        {
            this.InitializeComponent();
            
            // A single arrow bitmap is loaded once and shared as the source of every separator
            // Image.
            _imageArrow = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resources/Arrow.png", UriKind.Relative));
        }

        public IToolchainConfigurationNode NavigationTargetNode
        {
            get
            {
                return _navigationTargetNode;
            }
            set
            {
                // Every assignment redraws the bar; assigning null leaves the previous breadcrumb
                // on screen, because the redraw skips null.
                _navigationTargetNode = value;
                DisplayNavigationBar();
            }
        }

        private void DisplayNavigationBar()
        {
            if (_navigationTargetNode != null)
            {
                panelNavigationBar.Children.Clear();

                IToolchainConfigurationNode node = _navigationTargetNode;

                List<string> strings = new List<string>();
                while (node != null)
                {
                    // Nodes of other types add no text, but the walk still continues through their
                    // parents.
                    ToolchainConfigurationPropertyGroup propertyGroup = node as ToolchainConfigurationPropertyGroup;
                    if (propertyGroup != null)
                    {
                        strings.Add(propertyGroup.Name);
                    }

                    node = node.Parent;
                }
                // For a target group C inside B inside A, the names are collected as C, B, A and
                // reversed to A, B, C.
                strings.Reverse();

                for (int i = 0; i < strings.Count; i++)
                {
                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = strings[i];
                    textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    textBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    textBlock.Margin = new System.Windows.Thickness(3,0,3,0);
                    DockPanel.SetDock(textBlock, Dock.Left);
                    panelNavigationBar.Children.Add(textBlock);

                    // Arrows go only between names: three names get two arrows, one name gets
                    // none. If no property group is found, the bar is left empty.
                    if (i != strings.Count - 1)
                    {
                        System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                        image.Width = 16;
                        image.Height = 16;
                        image.Source=_imageArrow;
                        DockPanel.SetDock(image, Dock.Left);
                        panelNavigationBar.Children.Add(image);
                    }
                }
            }
        }
    }
}
