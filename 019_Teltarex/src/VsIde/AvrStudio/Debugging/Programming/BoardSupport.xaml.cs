/*
 * Builds a flow document describing the STK600 card stack: which routing and socket cards are
 * installed and whether that pair supports the device selected in the programming dialog. It then
 * lists either the card pairs that would support that device or the devices the installed pair
 * supports. On load it takes the dialog from Tag, collects targetboard.xml paths and builds a
 * CardStack from them. It then queries the installed card IDs and appends paragraphs in order. If
 * reading the files fails, an error is reported and only the heading stays in the document.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;

using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    /// <summary>
    /// Interaction logic for CardStackPage.xaml
    /// </summary>
    public partial class CardStackPage : Page
    {
        /// <summary>
        /// Taken from Tag when the page loads; it supplies the programming logic and the current
        /// device name.
        /// </summary>
        private ProgrammingDialog m_mainWnd;
        private ProgrammingLogic m_logic;

        /// <summary>
        /// Built in Page_Loaded from the collected XML files; every Print method uses it for card
        /// and combo lookups, so it must be set before they run.
        /// </summary>
        CardStack cards;

        public CardStackPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            m_mainWnd = this.Tag as ProgrammingDialog;
            if (m_mainWnd != null)
            {
                m_logic = m_mainWnd.GetProgrammingLogic();
            }

            flowDocument.Blocks.Clear();
            PrintHeading();
            string usedFile = string.Empty;
            try
            {
                List<string> xmlFiles = Targetboardlist(ATServiceProvider.DeviceSupportService, ref usedFile);

                cards = new CardStack(xmlFiles);
            }
            catch (Exception)
            {
                // usedFile holds the default path only once Targetboardlist has assigned it; if
                // the exception is raised earlier in that method, the message shows an empty name.
                IStatus fileNotFound = new Status(23000, StatusSeverity.Error, "Could not read card stack file '"+usedFile+"'.");
                ATServiceProvider.StatusService.ReportStatusInteractive(fileNotFound);
                return;
            }
            byte rcid, scid;
            m_logic.GetCardStackId(out rcid, out scid);

            Card rc = cards.RoutingCard(rcid);
            Card sc = cards.SocketCard(scid);

            string device = m_mainWnd.GetCurrentDevice();

            UpdateSelectedDeviceText(device);

            // Support is judged for the pair of IDs together, and the result chooses both the
            // status colour and which list follows.
            bool supported = cards.IsDeviceSupportedByCombo(rcid, scid, device);

            PrintInstalledCards(rcid, scid, supported);

            if (!supported)
            {
                Paragraph p3 = new Paragraph(new Run("One of the following cards can be used:"));
                p3.Margin = new Thickness(0, 12, 0, 0);
                flowDocument.Blocks.Add(p3);
                PrintSupportingCards(device);
            }
            else
            {
                Paragraph p3 = new Paragraph(new Run("The cards support the following devices:"));
                p3.Margin = new Thickness(0, 12, 0, 3);
                flowDocument.Blocks.Add(p3);
                PrintSupportedDevices(rc, sc);
            }
        }

        /// <summary>
        /// Adds one targetboard.xml path for each part-pack tools folder that has the file, in the
        /// service's order. It then always appends the default tools-folder path without checking
        /// that it exists, so the list is never empty. With a null service the list holds only that
        /// default path, which is also returned through the ref parameter for use in error
        /// messages.
        /// </summary>
        internal static List<string> Targetboardlist(IDeviceSupportService deviceSupportService, ref string defaulttargetboardpath)
        {
            List<string> xmlFiles = new List<string>();
            if (deviceSupportService != null)
            {
                List<String> PartPackToolsPathList = new List<String>(deviceSupportService.GetPartPackToolsPath());
                foreach (string path in PartPackToolsPathList)
                {
                    string file = System.IO.Path.Combine(path, "STK600\\targetboard.xml");
                    if (File.Exists(file))
                    {
                        xmlFiles.Add(file);
                    }
                }
            }
            //Installer puts files in old fashion way.
            defaulttargetboardpath = Teltarex.VsIde.AvrStudio.Utils.Installation.GetDirectoryFor("tools") + "\\STK600\\targetboard.xml";
            xmlFiles.Add(defaulttargetboardpath);     //deprecated: Must be present to show STK600 Card Stack

            return xmlFiles;       
        }

        private void PrintHeading()
        {
            Paragraph header = new Paragraph(new Run("STK600 Card Stack"));
            header.FontSize = 18;
            flowDocument.Blocks.Add(header);
        }

        private void UpdateSelectedDeviceText(string device)
        {
            Paragraph selectedDevice = new Paragraph();
            selectedDevice.Inlines.Add(new Run("The currently selected device is "));
            selectedDevice.Inlines.Add(new Bold(new Run(device)));
            selectedDevice.Inlines.Add(new Run("."));
            flowDocument.Blocks.Add(selectedDevice);
        }

        private void PrintInstalledCards(byte rcId, byte scId, bool supported)
        {
            Paragraph p0 = new Paragraph(new Run("The following cards are installed on the STK600:"));
            p0.Margin = new Thickness(0, 0, 0, 0);
            flowDocument.Blocks.Add(p0);

            Paragraph p2 = new Paragraph();
            // 0xFF marks an empty slot; the status square and card names are drawn only when at
            // least one slot holds a card.
            if (rcId != 0xFF || scId != 0xFF) //Check if both cards are empty.
            {
                Rectangle status = new Rectangle();
                status.Width = 14;
                status.Height = 14;
                status.Margin = new Thickness(0, 0, 3, 0);

                if (supported)
                {
                    // The square is filled from the Ok or Fail resource, and FindResource throws
                    // if that key cannot be found.
                    status.Fill = (SolidColorBrush)this.FindResource("Ok");
                }
                else
                {
                    status.Fill = (SolidColorBrush)this.FindResource("Fail");
                }

                status.VerticalAlignment = VerticalAlignment.Center;
                p2.Inlines.Add(status);

                // Names are joined with " and " only when both cards are present, so rcId 0xFF
                // with scId 3 shows just the socket card's name.
                if (rcId != 0xFF)
                {
                    Card rc = cards.RoutingCard(rcId);
                    p2.Inlines.Add(new Bold(new Run(rc.Name)));

                    if (scId != 0xFF)
                    {
                        p2.Inlines.Add(new Run(" and "));
                    }
                }

                if (scId != 0xFF)
                {
                    Card sc = cards.SocketCard(scId);
                    p2.Inlines.Add(new Bold(new Run(sc.Name)));
                }
            }
            else  //both cards are empty - print <no cards> in the GUI.
            {
                p2.Inlines.Add(new Bold(new Run("<no cards>")));
            }

            p2.Margin = new Thickness(12, 3, 0, 3);
            flowDocument.Blocks.Add(p2);

            if (rcId != 0xFF || scId != 0xFF) //Check if both cards are empty.
            {
                if (supported)
                {
                    Paragraph p3 = new Paragraph(new Run("which matches the selected device."));
                    p3.Margin = new Thickness(0);
                    flowDocument.Blocks.Add(p3);
                }
                else
                {
                    Paragraph p3 = new Paragraph(new Run("which does NOT match the selected device."));
                    p3.Margin = new Thickness(0);
                    flowDocument.Blocks.Add(p3);
                }
            }
        }

        private void PrintSupportingCards(string device)
        {
            List<CardCombo> supportingCards = cards.SupportingCards(device);
            System.Windows.Documents.List list = new System.Windows.Documents.List();

            bool visible=true;
            foreach (CardCombo combo in supportingCards)
            {
                visible = true;
                Paragraph p3 = new Paragraph();
                // A combo whose routing card ID is 0xFF has no routing card, so only the socket
                // card's name is printed and only its visibility counts.
                if (combo.RC.Id != 0xFF) 
                {
                    p3.Inlines.Add(new Bold(new Run(combo.RC.Name)));
                    p3.Inlines.Add(new Run(" and "));
                    // A combo is listed only if every card it names is visible; visible is reset
                    // at the start of each pass, so one hidden combo does not hide the next.
                    visible = combo.RC.Visible;
                }
                p3.Inlines.Add(new Bold(new Run(combo.SC.Name)));
                if (!combo.SC.Visible)
                {
                    visible = false;
                }
                if (visible)
                {
                    list.ListItems.Add(new ListItem(p3));
                }
            }

            list.Margin = new Thickness(0);
            // The list is added even when no combo is visible, leaving it empty under the "One of
            // the following cards" line.
            flowDocument.Blocks.Add(list);
        }

        private void PrintSupportedDevices(Card rc, Card sc)
        {
            CardCombo combo = cards.GetCardCombo(rc.Id, sc.Id);
            // If the pair has no combo entry, no list is added, and the paragraph added in
            // Page_Loaded stands alone.
            if (combo != null)
            {
                System.Windows.Documents.List list = new System.Windows.Documents.List();
                foreach (string device in combo.Targets)
                {
                    list.ListItems.Add(new ListItem(new Paragraph(new Run(device))));
                }
                list.Margin = new Thickness(0);
                flowDocument.Blocks.Add(list);
            }
        }
    }
}
