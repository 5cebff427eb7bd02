/*
 * WPF code-behind for a debugger I/O view that shows peripherals in a tree and registers with
 * their bitfields in a tree list, split across rows of one grid. The constructor creates the view
 * model and makes it the DataContext, and every edit path (bit clicks, typed values, enum combo
 * choices) ends in ViewModel.SetRegister with a full register value. Header clicks turn column
 * captions into property names for the view model's sort methods. F1 help works by writing a
 * keyword into the shell window frame's user context, so InitializeF1 must store a frame before
 * any selection-driven SetF1Keyword(string) call. The value converters below format and map values
 * for the XAML bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Teltarex.VsIde.AvrStudio.Debugging.IoView.CustomControls;
using ObvaFen.Services.Device;
using System.Windows.Input;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using System.Windows.Data;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
    /// <summary>
    /// Interaction logic for IoView.xaml
    /// </summary>
    internal partial class IoView : UserControl
    {
        #region Private fields

        /// <summary>
        /// Height of grid row 2 that the register list occupies; it is set only when the list is
        /// collapsed and is put back when the list is shown again.
        /// </summary>
        private GridLength m_registerGridRowSize;
        /// <summary>
        /// Height of grid row 0 that the peripheral tree occupies; it is saved and restored the
        /// same way as the register row height.
        /// </summary>
        private GridLength m_peripheralGridRowSize;
        /// <summary>
        /// Owning tool window; its mcs command service is used to show the shell context menu.
        /// </summary>
        private IoViewWindow m_parent;

        #endregion Private fields

        #region Public properties

        public IIoViewModel ViewModel { get; private set; }
        /// <summary>
        /// Defaults to false and is bound from the view model's IsDebugging in the constructor, so
        /// XAML can react to debug state through this control.
        /// </summary>
        public static DependencyProperty IsDebuggingProperty = DependencyProperty.Register("IsDebugging", typeof(bool), typeof(IoView), new PropertyMetadata(false /*default value*/));
        public bool IsDebugging
        {
            get
            {
                return (bool)GetValue(IsDebuggingProperty);
            }
            set
            {
                SetValue(IsDebuggingProperty, value);
            }
        }

        /// <summary>
        /// Defaults to true; nothing in this file sets or binds it, so only XAML or callers change
        /// it.
        /// </summary>
        public static DependencyProperty IsChangeHighlightedProperty = DependencyProperty.Register("IsChangeHighlighted", typeof(bool), typeof(IoView), new PropertyMetadata(true /*default value*/));
        public bool IsChangeHighlighted
        {
            get
            {
                return (bool)GetValue(IsChangeHighlightedProperty);
            }
            set 
            { 
                SetValue(IsChangeHighlightedProperty, value);
            }
        }

        #endregion Public properties

        #region Constructor
 
        public IoView(IoViewWindow parent)
        {
            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // the view model as soon as they are created.
            m_parent = parent;
            ViewModel = new IoViewModel();
            this.DataContext = ViewModel;
            InitializeComponent();
            // The dependency property is registered without two-way metadata, so this binding
            // flows only from the view model to the control.
            var binding = new Binding("IsDebugging");
            binding.Source = ViewModel;
            this.SetBinding(IoView.IsDebuggingProperty, binding);
            var debugReset = new CommandBinding(ApplicationCommands.Help);
        }

        #endregion Constructor

        #region Public methods

        public void Initialize(IServiceProvider serviceProvider)
        {
            // Forwards the host services to the view model; it needs the constructed view model,
            // so call it after the constructor.
            ViewModel.Initialize(serviceProvider);
        }

        #endregion Public methods

        #region Event handlers

        private void PeripheralTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            GenericPeripheralViewModel newPeriph = e.NewValue as GenericPeripheralViewModel;

            // Selections of nodes that are not peripheral view models, including a cleared
            // selection (null), are ignored.
            if (newPeriph != null)
            {
                ViewModel.SelectedPeripheralsChanged(newPeriph);
            }
        }

       
        private void RegisterClickEvent(object sender, BitDisplayClickEvent e)
        {
            //submit change to viewModel
            var elem = ((BitDisplay)sender).Tag;

            RegisterInstance reg = null;

            if (elem is RegisterViewModel)
            {
                reg = ((RegisterViewModel)elem).Register;
            }
            else if (elem is RegisterBitfieldViewModel)
            {
                reg = ((RegisterBitfieldViewModel)elem).Register;
            }

            if (null != reg)
            {
                // The clicked control's NewValue goes to SetRegister unchanged, unlike the text
                // and combo paths, which merge a field into the current register value.
                ViewModel.SetRegister(reg, e.NewValue);
            }

            // Marked handled even when no register was found, so the click does not bubble to
            // enclosing rows.
            e.Handled = true;
        }

         
        /// <summary>
        /// Handles the RegisterList header clicks.  On a left click, common sorting logic applies.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">event args.</param>
        private void RegisterList_HeaderClick(object sender, RoutedEventArgs e)
        {
            if (e.Source is GridViewColumnHeader)
            {
                var header = (GridViewColumnHeader)e.Source;
                // The padding header is the filler to the right of the last column, so clicks
                // there do not sort.
                if (header.Role != GridViewColumnHeaderRole.Padding)
                {
                    var text = header.Column.Header as string;
                    var colName = (string)null;

                    // Captions map to view-model property names; "Bits" and "Value" both sort by
                    // Value, and an unknown caption leaves colName null, which is still passed on.
                    switch (text)
                    {
                        case "Name":
                            colName = "Header";
                            break;
                        case "Bits":
                            colName = "Value";
                            break;
                        case "Address":
                            colName = "Address";
                            break;
                        case "Value":
                            colName = "Value";
                            break;
                    }
                    ViewModel.SortRegisterList(colName);
                }
            }
        }

        /// <summary>
        /// Handles the PeripheralList header clicks.  On a left click, common sorting logic applies.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">event args.</param>
        private void PeripheralList_HeaderClick(object sender, RoutedEventArgs e)
        {
            if (e.Source is GridViewColumnHeader)
            {
                var header = (GridViewColumnHeader)e.Source;
                if (header.Role != GridViewColumnHeaderRole.Padding)
                {
                    var text = header.Column.Header as string;
                    var colName = (string)null;

                    // "Value" returns before sorting, so only "Name" (as SortHeader) or an unknown
                    // caption (null) reaches SortPeripheralList.
                    switch (text)
                    {
                        case "Name":
                            colName = "SortHeader";
                            break;
                        case "Value":
                            colName = "Value";
                            return;
                    }

                    ViewModel.SortPeripheralList(colName);
                }
            }
        }

        private void RegisterValue_KeyDown(object sender, KeyEventArgs e)
        {
            var box = sender as TextBox;

            if (null == box)
            {
                return;
            }

            // Enter commits by moving focus off the text box, which raises
            // RegisterValue_LostFocus, where the text is parsed and submitted.
            if (Key.Return == e.Key || Key.Return == e.Key)
            {
                // The list's own generator only yields top-level register rows; a bitfield row is
                // null here and must be found through its parent register's generator below.
                var item = registerListView.ItemContainerGenerator.ContainerFromItem(registerListView.SelectedItem) as TreeListViewItem;
                //find the next focusable item.
                if (null == item)
                {
                    foreach (var obj in registerListView.Items)
                    {
                        if (obj is GenericRegisterViewModel)
                        {
                            GenericRegisterViewModel genericItem = (GenericRegisterViewModel)obj;
                            if (null != genericItem.Children)
                            {
                                // The box's Tag is the bitfield view model, so the parent register
                                // is the one whose Children contain it.
                                if (genericItem.Children.Contains(box.Tag as RegisterBitfieldViewModel))
                                {
                                    var parent = registerListView.ItemContainerGenerator.ContainerFromItem(genericItem) as TreeListViewItem;
                                    if (null != parent)
                                    {
                                        item = parent.ItemContainerGenerator.ContainerFromItem(box.Tag) as TreeListViewItem;
                                    }
                                }
                            }
                        }

                        if (null != item)
                        {
                            break;
                        }
                    }
                }

                // Focusing the row item takes focus from the box; if no row was found, focus moves
                // to the next tab stop instead, with the same commit effect.
                if (null != item)
                {
                    item.Focus();
                }
                else
                {
                    box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                e.Handled = true;
            }
        }
        
        
        private void Peripheral_Expanded(object sender, RoutedEventArgs e)
        {
            TreeListViewItem item = sender as TreeListViewItem;
            // Only peripheral rows notify the view model on expand; other rows expand with no
            // extra work.
            if (item != null && item.Header is GenericPeripheralViewModel)
            {
                ViewModel.PeripheralExpanded((GenericPeripheralViewModel)item.Header);
            }
        }

        private void OnChildGotFocus(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (item != null)
            {
                // A text box inside a row getting focus selects that row, so selection and the F1
                // keyword follow the value being edited.
                if (e.OriginalSource is TextBox)
                {
                    item.IsSelected = true;
                }
            }
            // GotFocus bubbles, so marking it handled stops enclosing tree items from reacting to
            // the same focus change.
            e.Handled = true;
        }


        private void Peripheral_MouseUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (null != item)
            {
                if (item.IsSelected)
                {
                    // Ctrl+click on an already selected peripheral flips its view-model
                    // IsSelected, which lets it be deselected; the event is then consumed so
                    // default selection does not reapply.
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        GenericPeripheralViewModel viewModel = item.Header as GenericPeripheralViewModel;
                        viewModel.IsSelected = !viewModel.IsSelected;
                        e.Handled = true;
                    }
                }
            }
        }

        private void OnItemSelected(object sender, RoutedEventArgs e)
        {
            TreeListViewItem item = sender as TreeListViewItem;

            if (null != item)
            {
                // The newly selected row is scrolled into view before its help keyword is set.
                item.BringIntoView();

                var regViewModel = item.DataContext as RegisterViewModel;
                if (null != regViewModel)
                {
                    // The keyword joins a fixed prefix, the device name and the register's help
                    // string; a bitfield row uses its own help string in the same format.
                    SetF1Keyword(string.Format(@"teltarex;device:{0};{1}", ViewModel.DeviceName, regViewModel.Register.F1HelpString));  
                    e.Handled = true;
                    return;
                }

                var regBitfield = item.DataContext as RegisterBitfieldViewModel;
                if (null != regBitfield)
                {
                    SetF1Keyword(string.Format(@"teltarex;device:{0};{1}", ViewModel.DeviceName, regBitfield.F1HelpString));
                    e.Handled = true;
                    return;
                }

            }
        }

        #endregion Event handlers

        internal void ToggleRegisterVisibility()
        {
            // Hiding the registers while the peripherals are already hidden first shows the
            // peripherals, so both panes are never hidden together; the recursion stops because
            // the other toggle's show branch does not call back.
            if (Visibility.Visible == registerListView.Visibility)
            {
                if (Visibility.Collapsed == peripheralTreeView.Visibility)
                {
                    TogglePeripheralVisibiltiy();
                }
                registerListView.Visibility = Visibility.Collapsed;
                // The splitter is disabled while one pane is hidden, since there is nothing to
                // resize against.
                mainGridSplitter.IsEnabled = false;
                // The current height is saved before zeroing the row, so showing the list again
                // restores the size the user chose with the splitter.
                this.m_registerGridRowSize = this.mainGrid.RowDefinitions[2].Height;
                this.mainGrid.RowDefinitions[2].Height = new GridLength(0.0);
            }
            else
            {
                registerListView.Visibility = Visibility.Visible;
                mainGridSplitter.IsEnabled = true;
                this.mainGrid.RowDefinitions[2].Height = this.m_registerGridRowSize;
            }


        }

        internal void TogglePeripheralVisibiltiy()
        {
            if (Visibility.Visible == peripheralTreeView.Visibility)
            {
                // Mirror of ToggleRegisterVisibility: hiding the peripherals while the registers
                // are hidden first shows the registers.
                if (Visibility.Collapsed == registerListView.Visibility)
                {
                    ToggleRegisterVisibility();
                }
                peripheralTreeView.Visibility = Visibility.Collapsed;
                mainGridSplitter.IsEnabled = false; 
                // Row 0 height is saved before it is zeroed and restored on show, like the
                // register row.
                m_peripheralGridRowSize = this.mainGrid.RowDefinitions[0].Height;
                this.mainGrid.RowDefinitions[0].Height = new GridLength(0.0);
            }
            else
            {
                peripheralTreeView.Visibility = Visibility.Visible;
                mainGridSplitter.IsEnabled = true;
                this.mainGrid.RowDefinitions[0].Height = this.m_peripheralGridRowSize;
            }

        }

        private void PeripheralComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IValue selectedValue = null;
            // Only the first newly added item is used; a deselection or a non-IValue item leaves
            // nothing to write.
            if (e.AddedItems.Count > 0)
            {
                selectedValue = e.AddedItems[0] as IValue;
            }
            if (null == selectedValue)
            {
                return;
            }

            var comboBox = sender as ComboBox;
            if (null != comboBox)
            {
                var bField = comboBox.Tag as PeripheralBitfieldViewModel;
                if (null != bField)
                {
                    // When the chosen value equals the field's current masked value, no register
                    // write is made.
                    if (bField.MaskedValue != selectedValue.Content)
                    {
                        // The shift is the index of the mask's lowest set bit, searched within the
                        // register's bit width (Bits × Size); a zero mask leaves it at 0.
                        int shiftAmount = 0;
                        uint regBitWidth = bField.Register.Bits * bField.Register.Size;
                        for (int i = 0; i < regBitWidth; ++i )
                        {
                            if ((bField.Mask & (1 << i)) > 0)
                            {
                                shiftAmount = i;
                                break;
                            }
                        }
                        // Example: mask 0x30 and chosen content 2 give shift 4, so 2 << 4 = 0x20
                        // is ORed with the register value with bits 0x30 cleared.
                        uint newValue = (uint)(selectedValue.Content << shiftAmount) | (bField.Register.Value & ~bField.Mask);
                        //submit to view model
                        ViewModel.SetRegister(bField.Register, newValue);
                    }
                }
            }
        }

        //valid for both register and bitfield
        private void RegisterValue_LostFocus(object sender, RoutedEventArgs e)
        {
            // Handles both register and bitfield rows; the box's Tag is the row's view model.
            var box = sender as TextBox;

            if (null != box)
            {
                var model = box.Tag as GenericRegisterViewModel;
                try
                {
                    var value = uint.MinValue;
                    // Any text containing "0x" is read as hex after the prefix is removed, so
                    // "0x1F" gives 31; otherwise "31" is read as decimal.
                    if (box.Text.Contains("0x"))
                    {
                        value = Convert.ToUInt32(box.Text.Replace("0x", ""), 16);
                    }
                    else
                    {
                        value = Convert.ToUInt32(box.Text, 10);
                    }
                    // The comparison uses the parsed number before any bitfield shift, and an
                    // unchanged value causes no write.
                    if (value != model.Value)
                    {
                        //if bitfield shift our values over
                        if (model is RegisterBitfieldViewModel)
                        {
                            var bField = (RegisterBitfieldViewModel)model;
                            var i = 0;
                            
                            //shift our values to the first bit of the mask
                            for (i = 0; i < (sizeof(uint) * 8); ++i)
                            {
                                if ((bField.Mask & (1 << i)) > 0)
                                {
                                    value = (value) << i | (model.Register.Value & ~bField.Mask);
                                    break;
                                }
                            }
                        }
                            //pass it along to the model
                            ViewModel.SetRegister(model.Register, value);
                        
                    }
                }
                catch (OverflowException)
                {
                    //restore to previous text
                    box.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                }
                catch (FormatException)
                {
                    //restore to previous text
                    box.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                }


            }


        }

        private void IoViewWindow_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Right-click opens the shell context menu from the command set GUID at the mouse
            // position converted to screen coordinates; with no command service the event is left
            // unhandled.
            OleMenuCommandService mcs = this.m_parent.mcs;
            if (null != mcs)
            {
                CommandID menuCommandID = new CommandID(GuidList.guidTWShortcutMenuCmdSet, 0x1000);
                Point mouseLocation = PointToScreen(e.GetPosition(this));
                mcs.ShowContextMenu(menuCommandID, (int)mouseLocation.X, (int)mouseLocation.Y);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Selecting the row under a right-click means context menu commands act on the row that
        /// was clicked.
        /// </summary>
        private void registerListView_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeListViewItem item = sender as TreeListViewItem;
            if (null != item)
            {
                GenericRegisterViewModel contextItem = item.Header as GenericRegisterViewModel;
                if (contextItem != null)
                {
                    contextItem.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Initializes this instance for F1-help for the given frame.
        /// </summary>
        public void InitializeF1(IVsWindowFrame frame)
        {
            if (null == frame)
            {
                // A null frame is rejected with a resource message, because every later F1 update
                // goes through this frame.
                throw new ArgumentNullException("frame", Teltarex.VsIde.AvrStudio.Debugging.IoView.Resources.IntializeF1FrameNull);
            }

            // Stored so SetF1Keyword(string) can update help on selection changes; the general
            // lookup key is set immediately as the starting keyword.
            shellFrame = frame;
            SetF1Keyword(frame, Teltarex.VsIde.AvrStudio.Debugging.IoView.Resources.HelpF1LookupKey);
        }

        private IVsWindowFrame shellFrame;

        /// <summary>
        /// Sets the F1 keyword for this view's frame
        /// </summary>
        /// <param name="keyword">The keyword.</param>
        /// <returns><b>true</b> on success, <b>false</b> otherwise</returns>
        internal bool SetF1Keyword(string keyword)
        {
            return SetF1Keyword(shellFrame, keyword);
        }

        /// <summary>
        /// Sets the F1 keyword for the given frame
        /// </summary>
        /// <param name="frame">The frame.</param>
        /// <param name="keyword">The keyword.</param>
        /// <returns><b>true</b> on success, <b>false</b> otherwise</returns>
        private static bool SetF1Keyword(IVsWindowFrame frame, string keyword)
        {
            //First try to get user context from window frame
            object userContext;
            // The HRESULT is ignored; a frame without an IVsUserContext yields false and no
            // keyword change.
            frame.GetProperty((int)__VSFPROPID.VSFPROPID_UserContext, out userContext);
            if (!(userContext is IVsUserContext))
            {
                return false;
            }
            IVsUserContext context = (IVsUserContext)userContext;
            // The old keyword is removed before the new one is added, so the F1 lookup holds only
            // the latest keyword.
            context.RemoveAttribute("keyword", null);
            context.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", keyword);
            // Marks the context dirty so the shell picks up the changed keyword.
            context.SetDirty(1);

            //Return true after successful setting of F1 keyword
            return true;
        }
    }

    /// <summary>
    /// Turns a tree depth into a left margin of 19 units per level, e.g. level 2 gives a left
    /// margin of 38; the value must be a boxed int.
    /// </summary>
    public class LevelToIndentConverter : IValueConverter
    {
        const double c_IndentSize = 19.0;

        public object Convert(object o, Type type, object parameter,
          System.Globalization.CultureInfo culture)
        {
            return new Thickness(((int)o) * c_IndentSize, 0, 0, 0);
        }

        public object ConvertBack(object o, Type type, object parameter,
          System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Formats int or uint as hex with at least two digits, e.g. 10 becomes "0x0A" and 300 becomes
    /// "0x12C"; other inputs give an empty string.
    /// </summary>
    public class IntToHexStringConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter,
          System.Globalization.CultureInfo culture)
        {
            if (o is int)
            {
                return "0x" + ((int)o).ToString("X2");
            }
            else if (o is uint)
            {
                return "0x" + ((uint)o).ToString("X2");
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object o, Type type,
          object parameter, System.Globalization.CultureInfo culture)
        {
            if (o is string)
            {
                // After trimming, the first two characters are dropped as the prefix, so "0x1F"
                // parses to 31 and the result is always an int.
                return Int32.Parse(((string)o).Trim().Substring(2), System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// ObjectToTypeConverter
    /// </summary>
    public class ObjectToTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            // Returns the runtime type of the bound value by calling GetType on it, so a null
            // value throws.
            return value.GetType();
        }

        public object ConvertBack(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// BytesToBitsConverter
    /// </summary>
    public class BytesToBitsConverter : IValueConverter
    {
        public object Convert(object o, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            // Converts a byte count held as uint to bits, e.g. 2 becomes 16; any other input gives
            // 0u.
            if (o is uint)
            {
                return ((uint)o) * 8;
            }
            else
            {
                return 0u;
            }
        }

        public object ConvertBack(object o, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// StringToIconSourceConverter
    /// </summary>
    public class StringToIconSourceConverter : IValueConverter
    {
        public object Convert(object o, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            // A null or non-string value is replaced with an empty string before the icon lookup.
            return IoIcons.GuessIcon(o as string ?? string.Empty);
        }

        public object ConvertBack(object o, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class IntToValueEnumConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The converter parameter carries the list of allowed enum values; the first entry whose
        /// Content equals the int value is returned, and no match gives null, so the combo shows no
        /// selection.
        /// </summary>
        public object Convert(object value, Type type, object valenums, System.Globalization.CultureInfo culture)
        {
            if (value is int && valenums is List<IValue>)
            {
                int bitFieldValue = (int)value;
                foreach (var eachValue in (List<IValue>)valenums)
                {
                    if (eachValue.Content == bitFieldValue)
                    {
                        return eachValue;
                    }
                }
            }

            return null;
        }

        public object ConvertBack(object o, Type type,
          object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }

    public class RegisterItemAsHexValueConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is RegisterInstance)
            {
                RegisterInstance reg = (RegisterInstance)value;
                // Two hex digits per byte keep leading zeros, e.g. a 1-byte register holding 5
                // shows "0x05" and a 2-byte register holding 0x1F shows "0x001F"; non-register
                // input gives null.
                ulong digits = reg.Size * 2;
                return "0x" + reg.Value.ToString("X" + digits.ToString());
            }

            return null;
        }

        public object ConvertBack(object o, System.Type t,
          object p, System.Globalization.CultureInfo c)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
