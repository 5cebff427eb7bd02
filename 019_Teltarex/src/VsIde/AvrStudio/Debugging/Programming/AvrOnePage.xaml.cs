/*
 * Reads AVRONE programming options for the current device and project and shows them on this page,
 * then writes the user's choices back. When the page loads, it gets its hosting ProgrammingDialog
 * from Tag. It then builds one check box per option node in a device-specific XML file and fills
 * every control from project properties through that dialog. button1_Click reverses the mapping,
 * writing each control back as a string property. The erase setting is split across two radio
 * buttons and a combo box, and the two radio Checked handlers keep the combo enabled only when the
 * second erase option is chosen.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Debugging.Programming;
using System.Xml;
using System.Windows.Markup;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    public partial class AvrOnePage
    {
        private ProgrammingLogic m_logic;
        /// <summary>
        /// One entry per option node in the device XML file. Each pairs the generated check box
        /// with the default used when the project has no stored value; button1_Click walks this
        /// list when saving.
        /// </summary>
        private readonly List<ToolOption> _tooloptions = new List<ToolOption>();
        private ProgrammingDialog mainWnd;
        readonly ITargetService m_targetService;

        public AvrOnePage()
        {
            InitializeComponent();
			m_targetService = ATServiceProvider.GetService<STargetService, ITargetService>();
        }
        /// <summary>
        /// Attached to the dialog's OK button in Page_Loaded and forwards to SaveAndSet.
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            SaveAndSet();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

            // Without a ProgrammingDialog in Tag the load stops at once. The OK handler is
            // attached before the logic and target service checks, so it stays attached even if
            // those checks end the load.
            mainWnd = this.Tag as ProgrammingDialog;
            if (null != mainWnd)
            {
                m_logic = mainWnd.GetProgrammingLogic();
                mainWnd.ButtonOK.Click += ButtonOK_Click;
            }
            else
            {
                return;
            }
            if (null == m_logic)
            {
                return;
            }

            if (m_targetService == null)
            {
                return;
            }

            IKnownTool tool = mainWnd.GetCurrentTarget();
            string deviceName = mainWnd.GetCurrentDevice();

            // The option file sits in an xml folder next to the tool's description file, named
            // after the device plus _AVRONE.xml. If the file is absent, no check boxes are built
            // and none of the stored settings below are read into the controls.
            string foldername = tool.ToolInfo.DescriptionFile.DirectoryName + "\\xml\\" + deviceName + "_AVRONE.xml";
            if (!System.IO.File.Exists(foldername))
            {
                return;
            }
            var doc = new XmlDocument();
            doc.Load(foldername);
            var options = doc.SelectNodes("avr-tools-part-file/devices/device/option");

            // Only options from this load stay in the list, so saving writes back exactly the
            // boxes built now.
            _tooloptions.Clear();
            foreach (XmlNode opt in options)
            {
                if (null != opt.Attributes)
                {

                    // Each option node must carry name, description and default attributes. The
                    // name serves both as the check box Name and as the project property key used
                    // to load and save it.
                    string name = opt.Attributes["name"].Value;
                    string description = opt.Attributes["description"].Value;
                    string defvalue = opt.Attributes["default"].Value;
                    CheckBox cb = new CheckBox();
                    cb.Content = description;
                    cb.Name = name;
                    cb.Margin = new Thickness(21, 0, 0, 0);
                    // Each option gets its own auto-height row appended to the grid, and the check
                    // box is placed in that newest row.
                    RowDefinition rd2 = new RowDefinition();
                    rd2.Height = new GridLength(0, GridUnitType.Auto);
                    grid.Height = grid.Height + rd2.ActualHeight;
                    grid.RowDefinitions.Add(rd2);
                    Grid.SetRow(cb, grid.RowDefinitions.Count - 1);

                    grid.Children.Add(cb);
                    ToolOption to = new ToolOption();
                    to.cb = cb;
                    to.defaultvalue = defvalue;
                    _tooloptions.Add(to);
                }

            }

            string temp = null;
            foreach (ToolOption o in _tooloptions)
            {
               // The box is checked only when the stored value is "1". When nothing is stored, the
               // XML default decides, so a default of "1" starts checked and anything else starts
               // unchecked.
               temp = mainWnd.GetProjectFileProperty(o.cb.Name, o.defaultvalue);
               o.cb.IsChecked = temp == "1";
            }

            temp = mainWnd.GetProjectFileProperty("AVRONE_ENTRY_FUNCTION", "main");
            textBoxEntryFunction.Text = temp;

            // Erase mode "0" selects the first radio button. Modes "1", "2" and "3" all select the
            // second one, whose sub-choice is shown by comboBoxErase below.
            temp = mainWnd.GetProjectFileProperty("AVRONE_ERASE_MODE_BEFORE_PROGRAMMING", "0");
            radioButtonErase1.IsChecked = (temp == "0");
            radioButtonErase2.IsChecked = (temp == "1");
            radioButtonErase2.IsChecked = radioButtonErase2.IsChecked == true || (temp == "2");
            radioButtonErase2.IsChecked = radioButtonErase2.IsChecked == true || (temp == "3");

            temp = mainWnd.GetProjectFileProperty("AVRONE_REPROGRAM", "1");
            radioButtonReprog1.IsChecked = (temp == "1");
            radioButtonReprog2.IsChecked = (temp == "2");
            radioButtonReprog3.IsChecked = (temp == "3");

            // Mode "3" maps to combo index 0, "1" to index 1 and "2" to index 2; for "0" the index
            // is left as it was. For example, a stored "2" checks radioButtonErase2, selects index
            // 2 and enables the combo box.
            temp = mainWnd.GetProjectFileProperty("AVRONE_ERASE_MODE_BEFORE_PROGRAMMING", "0");

            
            if (temp == "3")
            {
                comboBoxErase.SelectedIndex = 0;
            }

            if (temp == "1")
            {
                comboBoxErase.SelectedIndex = 1;
            }
            if (temp == "2")
            {
                comboBoxErase.SelectedIndex = 2;
            }


            // The combo box is editable only while the second erase option is chosen; the Checked
            // handlers at the end keep this true after load.
            if (true == radioButtonErase1.IsChecked)
            {
                comboBoxErase.IsEnabled = false;
            }
            else
            {
                comboBoxErase.IsEnabled = true;
            }
        }
        public bool SaveAndSet()
        {
            return true;
        }

        /// <summary>
        /// Stores every control as a project property: check boxes as "1" or "0", the entry
        /// function text as typed, and the checked reprogram radio button as "1" to "3". If no
        /// reprogram button is checked, that property is not written.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {

            foreach(ToolOption o in _tooloptions)
            {
                 mainWnd.SetProjectFileProperty(o.cb.Name, o.cb.IsChecked == true?"1":"0");
            }

            mainWnd.SetProjectFileProperty( "AVRONE_ENTRY_FUNCTION", textBoxEntryFunction.Text);

            if (radioButtonReprog1.IsChecked == true)
            {
                mainWnd.SetProjectFileProperty("AVRONE_REPROGRAM", "1" );    
            }
            if (radioButtonReprog2.IsChecked == true)
            {
                mainWnd.SetProjectFileProperty("AVRONE_REPROGRAM", "2");
            }
            if (radioButtonReprog3.IsChecked == true)
            {
                mainWnd.SetProjectFileProperty("AVRONE_REPROGRAM", "3");
            }

            // With the first erase option chosen, "0" is stored no matter what the combo shows.
            // Otherwise index 1 or 2 is stored as the same digit and index 0 as "0".
            if (radioButtonErase1.IsChecked == true)
            {
                mainWnd.SetProjectFileProperty("AVRONE_ERASE_MODE_BEFORE_PROGRAMMING", "0");
            }
            else
            {
                if (comboBoxErase.SelectedIndex == 0)
                {
                    mainWnd.SetProjectFileProperty("AVRONE_ERASE_MODE_BEFORE_PROGRAMMING", "0");    
                }
                if (comboBoxErase.SelectedIndex == 1)
                {
                    mainWnd.SetProjectFileProperty("AVRONE_ERASE_MODE_BEFORE_PROGRAMMING", "1");
                }
                if (comboBoxErase.SelectedIndex == 2)
                {
                    mainWnd.SetProjectFileProperty("AVRONE_ERASE_MODE_BEFORE_PROGRAMMING", "2");
                }

                
            }
        }

        private void radioButtonErase2_Checked(object sender, RoutedEventArgs e)
        {
            comboBoxErase.IsEnabled = true;
        }

        private void radioButtonErase1_Checked(object sender, RoutedEventArgs e)
        {
            comboBoxErase.IsEnabled = false;
        }

    }
}
