/*
 * Shows the details of a selected device in a WPF panel, or a grey placeholder message when no
 * device is chosen. Refresh with null swaps the placeholder in. Otherwise LoadDeviceInformation
 * applies the visibility of the memory details, puts the info grid back and sets the DeviceInfo as
 * DataContext for the bindings. It then rebuilds the list of compatible debuggers, one row per
 * distinct tool name, each with an optional icon and a link to the tool's web page. The
 * detailed-info controls are registered in the constructor, so they exist before ShowDetailedInfo
 * is first applied.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using ObvaFen.Services;
using ObvaFen.Services.Device;
using ObvaFen.Services.Tool;
using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.Properties;
using Teltarex.VsIde.AvrStudio.Utils;
using UserControl = System.Windows.Controls.UserControl;

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.DeviceSelection
{
    /// <summary>
    /// Interaction logic for DeviceInfoControl.xaml
    /// </summary>
    public partial class DeviceInfoControl : UserControl
    {
        /// <summary>
        /// Memory labels and values whose visibility follows ShowDetailedInfo.
        /// RegisterDetailedInfoControls fills this list once.
        /// </summary>
        readonly IList<FrameworkElement> _detailedInfoControls = new List<FrameworkElement>();

        public DeviceInfoControl()
        {
            InitializeComponent();

            // Registration uses elements named in the XAML, so it must come after
            // InitializeComponent.
            RegisterDetailedInfoControls();

            DisplayDeviceNotSelectedMessage();
        }

        /// <summary>
        /// Read only while device information is loading, so a change takes effect on the next
        /// LoadDeviceInformation or Refresh.
        /// </summary>
        public bool ShowDetailedInfo { get; set; }

        /// <summary>
        /// Unlike Refresh, a null argument does not bring back the placeholder. The grid is shown
        /// with a null DataContext and an empty debugger list.
        /// </summary>
        public void LoadDeviceInformation(DeviceInfo deviceInfo)
        {
            ShowOrHideDetailedInfo();

            PerformDeviceInitialization(deviceInfo);
        }

        public void Refresh(DeviceInfo deviceInfo)
        {
            if (deviceInfo == null)
            {
                DisplayDeviceNotSelectedMessage();
                return;
            }
            LoadDeviceInformation(deviceInfo);
        }

        private void PerformDeviceInitialization(DeviceInfo deviceInfo)
        {
            RemoveDeviceNotSelectedMessage();

            DataContext = deviceInfo;

            AddCompatibleDebuggers();
        }

        /// <summary>
        /// Opens the link target with Process.Start. Any failure is shown in a message box instead
        /// of propagating.
        /// </summary>
        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(e.Uri.OriginalString);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Replacing the border's child detaches DeviceInfoGrid until
        /// RemoveDeviceNotSelectedMessage puts it back.
        /// </summary>
        private void DisplayDeviceNotSelectedMessage()
        {
            var deviceNotSelectedTextBlock = new System.Windows.Controls.TextBlock
            {
                Text = Properties.Resources.NoDeviceSelectedInfoMessage,
                Foreground = System.Windows.Media.Brushes.Gray,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                FontFamily = new System.Windows.Media.FontFamily("Verdana"),
                FontSize = 12
            };
            ParentBorderContainer.Child = deviceNotSelectedTextBlock;
        }

        private void RemoveDeviceNotSelectedMessage()
        {
            // The border holds either the placeholder TextBlock or the grid, so a TextBlock child
            // means the placeholder is showing.
            var isDeviceNotSelectedMessageVisible = ParentBorderContainer.Child is System.Windows.Controls.TextBlock;
            if (isDeviceNotSelectedMessageVisible)
            {
                ParentBorderContainer.Child = DeviceInfoGrid;
            }
        }

        private void AddCompatibleDebuggers()
        {
            // Clears the rows left by an earlier device so that reloading does not add duplicates.
            CompatibleDebuggers.Children.RemoveRange(0, CompatibleDebuggers.Children.Count);

            if (DataContext is DeviceInfo)
            {
                var imageList = ATServiceProvider.ToolService.GetToolImageList();

                var deviceInfo = DataContext as DeviceInfo;

                // Keyed by tool name, so the first tool seen with a given name wins. A tool
                // reported under several types gets only one row.
                var toolCheck = new Dictionary<string,string>();

                if (deviceInfo != null)
                {
                    foreach (var toolInfo in deviceInfo.DebuggerInfo.compatibleToolInfos)
                    {
                        if (!toolCheck.ContainsKey(toolInfo.Name))
                        {
                            toolCheck.Add(toolInfo.Name, toolInfo.Type);

                            var toolNameLink = new System.Windows.Controls.TextBlock
                            {
                                Text = toolInfo.Name,
                                FontFamily = new System.Windows.Media.FontFamily("Arial"),
                            };
                            //From Application.Current.Resources["HyperlinkTextBlockStyle"] select style for the toolnameTextBlock
                            toolNameLink.Style = System.Windows.Application.Current.Resources["HyperlinkTextBlockStyle"] as Style; 

                            string toolTipString = "";

                            var textBlock = new System.Windows.Controls.TextBlock
                            {
                                Margin = new System.Windows.Thickness(3, 5, 0, 5)
                            };

                            // The simulator, matched ignoring case, gets plain text and a tooltip
                            // but no link.
                            if (string.Equals(toolInfo.Name, "Simulator", StringComparison.InvariantCultureIgnoreCase))
                            {
                                toolTipString = "Simulator integrated with " + Utils.Branding.ProductName;
                                textBlock.ToolTip = toolTipString;
                                textBlock.Inlines.Add(toolInfo.Name);
                            }
                            else
                            {
                                var hyper = new Hyperlink();
                                
                                try
                                {
                                   //Record Webpage as the NavigateUri
                                   hyper.NavigateUri = new Uri(toolInfo.WebPage);
                                }
                                catch (UriFormatException)
                                {
                                    // A web page that is not a valid absolute URI skips the whole
                                    // row, icon included. The name is already in toolCheck, so any
                                    // later tool with the same name is skipped too.
                                    continue;
                                }
                                //Add TextBlock with Link Style
                                hyper.Inlines.Add(toolNameLink);

                                toolTipString = "Check " + toolInfo.Name + " Online";
                                textBlock.ToolTip = toolTipString;

                                // Clicking the link raises RequestNavigate, which opens the page
                                // through HyperlinkRequestNavigate.
                                hyper.RequestNavigate += HyperlinkRequestNavigate;
                                textBlock.Inlines.Add(hyper);
                            }

                            // Stays null when the icon cannot be read, for example an index
                            // outside the image list; the row is then added without an icon.
                            System.Windows.Controls.Image image = null;
                            try
                            {
                                // Converts the WinForms bitmap at ImageListIndex into a WPF image
                                // by saving it as BMP into memory and decoding it. OnLoad makes
                                // the decoder read all pixels before the using block disposes the
                                // stream.
                                using (var memoryStream = new MemoryStream())
                                {
                                    imageList.Images[toolInfo.ImageListIndex].Save(memoryStream, ImageFormat.Bmp);
                                    // Rewinds the stream so the decoder starts at the first byte
                                    // Save wrote.
                                    memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

                                    var decoder = BitmapDecoder.Create(memoryStream,
                                        BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);

                                    image = new System.Windows.Controls.Image
                                    {
                                        Source = decoder.Frames[0]
                                    };
                                }
                            }
                            catch (Exception)
                            { }
                            if (image != null)
                            {
                                // The icon is fixed at 16 by 16 and docked on the left, before the
                                // text.
                                image.Width = 16;
                                image.Height = 16;
                                System.Windows.Controls.DockPanel.SetDock(image, System.Windows.Controls.Dock.Left);
                            }
                            // The text block is added last, so it fills the rest of the row
                            // whatever its dock side.
                            System.Windows.Controls.DockPanel.SetDock(textBlock, System.Windows.Controls.Dock.Right);

                            var dockPanel = new System.Windows.Controls.DockPanel();

                            if (image != null)
                            {
                                dockPanel.Children.Add(image);
                            }
                            dockPanel.Children.Add(textBlock);

                            System.Windows.Controls.DockPanel.SetDock(dockPanel, System.Windows.Controls.Dock.Top);

                            CompatibleDebuggers.Children.Add(dockPanel);
                        }
                    }
                    // The dictionary is local to this call, so duplicate checks never carry over
                    // between loads.
                    toolCheck.Clear();
                }
            }

        }
        #region DetailedInfo

        private void ShowOrHideDetailedInfo()
        {
            var visibleStatus = ShowDetailedInfo ? Visibility.Visible : Visibility.Collapsed;

            if (ShowDetailedInfo)
            {
                // The system control background is applied only when details are shown. Hiding the
                // details later does not undo it.
                PanelMain.SetResourceReference(BackgroundProperty, System.Windows.SystemColors.ControlBrushKey);
            }

            // The same Visibility value goes to every registered control, so the six labels and
            // values are always shown or collapsed together.
            _detailedInfoControls.ForEach(element => element.Visibility = visibleStatus);
        }

        private void RegisterDetailedInfoControls()
        {
            // Label and value for each of program memory, data memory and EEPROM, six elements in
            // all.
            new FrameworkElement[]
                {
                    ProgramMemoryLabel, ProgramMemoryValue, DataMemoryLabel, DataMemoryValue,
                    EEPROMLabel, EEPROMValue
                }.ForEach(element => _detailedInfoControls.Add(element));
        }

        #endregion
    }
}
