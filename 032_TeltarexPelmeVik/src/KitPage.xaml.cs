/*
 * Code-behind for a WPF control that shows one kit. Assigning Info through its property wrapper
 * also decides whether the start links show. UpdatePage, called once Info is set, picks the kit
 * image from embedded base64 data, then from a URL, then from a bundled placeholder, and decides
 * whether the visualizer link shows. Hyperlink clicks are handed to the shared navigation handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Diagnostics.CodeAnalysis;
using Teltarex.PelmeVikLib;
using System.Linq;
using System.IO;
using System;

namespace Teltarex.PelmeVik
{
	public partial class KitPage : UserControl
    {
        public string UpdateURL { get; set; }

        /// <summary>
        /// The setter of the Info wrapper below recomputes ShowStartLinks. Values set through
        /// SetValue or a binding skip that wrapper, so ShowStartLinks then keeps its previous
        /// value.
        /// </summary>
        public static readonly DependencyProperty InfoProperty =
            DependencyProperty.Register("Info", typeof(KitsKitInfo), typeof(KitPage));

        public KitsKitInfo Info
        {
            get { return (KitsKitInfo)GetValue(InfoProperty); }
            set
            {
                SetValue(InfoProperty, value);
                // The links show only when enabled is true and at least one link flag is set. A null
                // value throws before this point, because value.Start is read without a check.
                ShowStartLinks = (value.Start?.enabled ?? false) &&
                                   ((value.Start?.linktoexamples ?? false) ||
                                    (value.Start?.linktonewboardproject ?? false) ||
                                    (value.Start?.linktonewdeviceproject ?? false))
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Defaults to Visible until Info is assigned through its wrapper.
        /// </summary>
        public static readonly DependencyProperty ShowStartLinksProperty =
            DependencyProperty.Register("ShowStartLinks", typeof(Visibility), typeof(KitPage), new PropertyMetadata(Visibility.Visible));

        public Visibility ShowStartLinks
        {
            get { return (Visibility)GetValue(ShowStartLinksProperty); }
            set { SetValue(ShowStartLinksProperty, value); }
        }

        public KitPage()
        {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// Requires Info and its Description to be non-null. The visualizer link is made visible
        /// first so each later step can only hide it; the description check runs last and overrides
        /// the image branches.
        /// </summary>
        public void UpdatePage()
        {
            LaunchVisualizerTextBlock.Visibility = System.Windows.Visibility.Visible;
            if (Info.ImageSerialized != null)
            {
                Stream ms = new MemoryStream(Convert.FromBase64String(Info.ImageSerialized));
                BitmapImage img = new BitmapImage();
                img.BeginInit();
                // OnLoad decodes the whole image at EndInit, so the memory stream is not read
                // again afterwards.
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.StreamSource = ms;
                img.EndInit();
                KitImage.Source = img;
            }
            else if (!string.IsNullOrEmpty(Info.ImageUrl))
                KitImage.Source = new BitmapImage(new Uri(Info.ImageUrl, UriKind.RelativeOrAbsolute));
            else
            {
                // With no image data and no URL, the placeholder is shown and the visualizer link
                // is hidden.
                KitImage.Source = new BitmapImage(new Uri(@"Resources/unknownkit.jpg", UriKind.RelativeOrAbsolute));
                LaunchVisualizerTextBlock.Visibility = System.Windows.Visibility.Collapsed;
            }

            // The match is case-sensitive, so a description containing only "Extension" with a
            // capital E leaves the link visible.
            if (Info.Description.Contains("extension"))
                LaunchVisualizerTextBlock.Visibility = System.Windows.Visibility.Collapsed;
        }
        
        private void HandleNavigateRequest(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            NavigateHandler.HandleNavigateRequest(sender, e,this);
        }
    }
}
