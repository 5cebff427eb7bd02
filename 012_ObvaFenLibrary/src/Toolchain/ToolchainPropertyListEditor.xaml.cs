using ObvaFen.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ObvaFen.Library.Toolchain
{
	/// <summary>
	/// Interaction logic for ToolchainPropertyListEditor.xaml
	/// </summary>
	partial class ToolchainPropertyListEditor
	{
		#region [Constructors]

		/// <summary>
		/// Initializes a new instance of the <see cref="ToolchainPropertyListEditor" /> class.
		/// </summary>
		internal ToolchainPropertyListEditor()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ToolchainPropertyListEditor" /> class.
		/// </summary>
		/// <param name="controlType">control type</param>
		/// <param name="displayName">display name</param>
		internal ToolchainPropertyListEditor(ToolchainConfigurationUiType controlType, string displayName)
		{
			this.InitializeComponent();

			this._displayName = displayName;
			this._toolchainPropertyControlType = controlType;

			this.textBlockHeader.Text = this._displayName;
			// No item is selected yet, so every selection-dependent button starts disabled until
			// SelectionChanged runs.
			this.DisableButtonsBasedOnSelections();
		}

		#endregion

		#region [Events]

		/// <summary>
		/// List items changed event
		/// </summary>
		internal event ListItemsChangedEventHandler ListItemsChanged;

		#endregion

		#region Variables

		/// <summary>
		/// Display name for the control
		/// </summary>
		private readonly string _displayName;

		/// <summary>
		/// Control type of this control
		/// </summary>
		private readonly ToolchainConfigurationUiType _toolchainPropertyControlType;

		#endregion

		// List editor items - Get/Set, Set just sets the items in the control
		internal IList<string> Items
		{
			get
			{
				IList<string> items = new List<string>();

				// add each string items in list to IList and return
				foreach (object item in this.listViewItems.Items)
				{
					// The getter always returns a new list; changing it does not change the
					// control.
					items.Add(item as string);
				}

				return items;
			}
			set
			{
				// clear all the items
				this.listViewItems.Items.Clear();

				// null check and set the list items
				if (value != null)
				{
					// Null and empty entries are dropped, so Items may return fewer entries than
					// were assigned. Setting this never raises ListItemsChanged.
					foreach (string item in value)
					{
						if (string.IsNullOrEmpty(item))
						{
							continue;
						}

						this.listViewItems.Items.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Called when [add button clicked].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
		private void OnAddButtonClicked(object sender, RoutedEventArgs e)
		{
			string itemValue = string.Empty;

			ToolchainPropertyListItemForm addItem = new ToolchainPropertyListItemForm(this._toolchainPropertyControlType, ListItemActionType.Add, this._displayName);
			addItem.ItemValue = itemValue;
			bool? dialogResult = addItem.ShowModal();

			if (!dialogResult.HasValue || !dialogResult.Value)
			{
				return;
			}

			itemValue = addItem.ItemValue as string;

			// Whitespace-only input is rejected as well as empty input; accepted values are stored
			// untrimmed.
			if (string.IsNullOrEmpty(itemValue) || string.IsNullOrEmpty(itemValue.Trim()))
			{
				return;
			}

			// Contains uses string equality, so only an exact, case-sensitive match counts as a
			// duplicate.
			if (this.listViewItems.Items.Contains(itemValue))
			{
				// show item already exists on alert dialog
				IDialogService dialogService = ATServiceProvider.DialogService;
				dialogService?.ShowDialog(null, string.Format(CultureInfo.CurrentCulture, "{0} is already present.", itemValue), "Item already exists");
				return;
			}

			this.listViewItems.Items.Add(itemValue);
			// The new item is selected and scrolled into view so the user sees where it was
			// appended.
			this.listViewItems.SelectedIndex = this.listViewItems.Items.Count - 1;
			this.listViewItems.ScrollIntoView(this.listViewItems.Items[this.listViewItems.Items.Count - 1]);

			this.FireListEditorItemsChanged();
		}

		/// <summary>
		/// Called when [delete button clicked].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
		private void OnDeleteButtonClicked(object sender, RoutedEventArgs e)
		{
			// show confirmation box for deleting the listview items
			System.Collections.IList selectedItems = this.listViewItems.SelectedItems;
			string itemNames = string.Empty;

			List<string> itemsToDelete = new List<string>();
			// Items are copied out first because removing from the ListView while walking
			// SelectedItems would change that collection mid-loop.
			foreach (var item in selectedItems)
			{
				itemNames = itemNames + item.ToString() + Environment.NewLine;
				itemsToDelete.Add(item.ToString());
			}

			if (MessageBox.Show(string.Format(CultureInfo.CurrentCulture, "Are you sure you want to delete following item(s) ? {0} ", Environment.NewLine + itemNames), "Delete confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
			{
				// ListItemsChanged fires once per removed item, so the owner sees each
				// intermediate list, not only the final one.
				foreach (string item in itemsToDelete)
				{
					this.listViewItems.Items.Remove(item);
					this.FireListEditorItemsChanged();
				}
			}
		}

		/// <summary>
		/// Called when [edit button clicked].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
		private void OnEditButtonClicked(object sender, RoutedEventArgs e)
		{
			// Each pass builds a new form and rereads the selection; the loop ends only through
			// one of the returns below.
			while (true)
			{
				// open value dialog form with values from list view and edit
				ToolchainPropertyListItemForm propertyListEditorForm = new ToolchainPropertyListItemForm(this._toolchainPropertyControlType, ListItemActionType.Edit, this._displayName);
				// Needs a selected item; the Edit button and the double-click handler only reach
				// here when SelectedIndex is not -1.
				string oldItem = this.listViewItems.SelectedItem.ToString();
				int selectedItemIndex = this.listViewItems.SelectedIndex;
				propertyListEditorForm.ItemValue = this.listViewItems.Items[selectedItemIndex] as string;
				bool? dialogResult = propertyListEditorForm.ShowModal();

				if (!dialogResult.HasValue || !dialogResult.Value ||
				    string.IsNullOrEmpty(propertyListEditorForm.ItemValue) ||
				    string.IsNullOrEmpty(propertyListEditorForm.ItemValue.Trim()))
				{
					return;
				}

				// An unchanged value closes the dialog without raising ListItemsChanged, so the
				// owner only hears about real edits.
				if (oldItem.Equals(propertyListEditorForm.ItemValue))
				{
					return;
				}

				// A duplicate falls through to the warning below and the while loop reopens the
				// dialog on the same selection, so the user can retry until they cancel, clear the
				// value, keep it unchanged or enter a new one.
				if (!this.listViewItems.Items.Contains(propertyListEditorForm.ItemValue))
				{
					// replace the selected item with the edited value
					this.listViewItems.Items[selectedItemIndex] = propertyListEditorForm.ItemValue;
					this.listViewItems.SelectedItem = this.listViewItems.Items[selectedItemIndex];
					this.FireListEditorItemsChanged();
					return;
				}
				else
				{
					// show already exists on alert dialog
					IDialogService dialogService = ATServiceProvider.DialogService;
					dialogService?.ShowDialog(null, string.Format(CultureInfo.CurrentCulture, "{0} is already present.", propertyListEditorForm.ItemValue), "Item already exists");
				}
			}

		}

		/// <summary>
		/// Called when [move item down button clicked].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
		private void OnMoveItemDownButtonClicked(object sender, RoutedEventArgs e)
		{
			int itemsMovedCount = 0;
			int i;
			int previousSelectedItemCount = 0;
			int itemsLengthInListView = this.listViewItems.Items.Count - 1;
			int[] selectdItemsIndex = new int[this.listViewItems.SelectedItems.Count];
			for (i = 0, selectdItemsIndex = new int[this.listViewItems.SelectedItems.Count]; i < selectdItemsIndex.Length; i++)
			{
				int index = this.listViewItems.Items.IndexOf(this.listViewItems.SelectedItems[i]);
				selectdItemsIndex[i] = index;
			}

			// sort selected item's index array
			Array.Sort(selectdItemsIndex);
			string[] selectedItems = new string[selectdItemsIndex.Length];
			// Indices are sorted, so runs of adjacent selections are found left to right. A run is
			// moved as a block, and a lone index goes through ProcessSelectedItem. Example with A
			// B C D E and B, C selected (indices 1, 2): both are removed at index 1, leaving A D
			// E, then C and then B are inserted at index 2, giving A D B C E.
			for (i = 0; i < selectdItemsIndex.Length;)
			{
				// The single & evaluates both sides; the second test stops a run that already ends
				// at the last item from being moved.
				if (i + 1 < selectdItemsIndex.Length & selectdItemsIndex[i] < itemsLengthInListView)
				{
					if (selectdItemsIndex[i] + 1 == selectdItemsIndex[i + 1])
					{
						int selectedItemCount = 1;

						// unselected item's index finder
						for (int j = i; j < selectdItemsIndex.Length; j++)
						{
							if (j + 1 < selectdItemsIndex.Length)
							{
								if (selectdItemsIndex[j] + 1 != selectdItemsIndex[j + 1])
								{
									break;
								}
								else
								{
									selectedItemCount++;
								}
							}
						}

						int selectedItemsIndex = 0;
						int listViewItemscount = this.listViewItems.Items.Count;
						for (int count = selectedItemCount; count > 0; count--)
						{
							// A run reaching the end of the list is left in place, since it cannot
							// move further down.
							if (selectdItemsIndex[i] < listViewItemscount - selectedItemCount)
							{
								selectedItems[selectedItemsIndex] = this.listViewItems.Items[selectdItemsIndex[i]].ToString();
								this.listViewItems.Items.RemoveAt(selectdItemsIndex[i]);
								selectedItemsIndex++;
								itemsMovedCount++;
							}
						}

						// Inserting the stored items in reverse at the same index restores their
						// original order within the run.
						for (int count = selectedItemCount; count > 0; count--)
						{
							if (itemsMovedCount > 0 & selectdItemsIndex[i] < this.listViewItems.Items.Count)
							{
								this.listViewItems.Items.Insert(selectdItemsIndex[i] + 1, selectedItems[count - 1]);
							}
						}
					}
					else
					{
						ProcessSelectedItem(this.listViewItems, i, ref itemsMovedCount, ref selectdItemsIndex);
					}
				}
				else if (!(itemsMovedCount == selectdItemsIndex.Length) & selectdItemsIndex[i] < itemsLengthInListView)
				{
					ProcessSelectedItem(this.listViewItems, i, ref itemsMovedCount, ref selectdItemsIndex);
				}

				// After a move the scan position jumps to the moved count so the items just
				// shifted are not processed again; when nothing new moved, the scan simply steps
				// on.
				if (itemsMovedCount > 0 & !(itemsMovedCount == previousSelectedItemCount))
				{
					previousSelectedItemCount = itemsMovedCount;
					i = itemsMovedCount;
				}
				else
				{
					i++;
				}
			}

			if (itemsMovedCount > 0)
			{
				this.FireListEditorItemsChanged();
				// The sorted pre-move indices are passed in; PreserveSelection shifts each by one
				// to follow the moved items.
				this.PreserveSelection(selectdItemsIndex, ButtonType.Down);
			}
		}

		/// <summary>
		/// Processes the selected item in list view
		/// </summary>
		/// <param name="listViewItems">The list view items control.</param>
		/// <param name="index">index of selected item</param>
		/// <param name="itemsMovedCount">count of moved item.</param>
		/// <param name="selectdItemsIndex">Array of selected items index.</param>
		private static void ProcessSelectedItem(ListView listViewItems, int index, ref int itemsMovedCount, ref int[] selectdItemsIndex)
		{
			// Remove then insert at index + 1 swaps the item with its lower neighbour; the caller
			// makes sure index + 1 is still inside the list.
			string itemToMove = listViewItems.Items[selectdItemsIndex[index]].ToString();
			listViewItems.Items.RemoveAt(selectdItemsIndex[index]);
			listViewItems.Items.Insert(selectdItemsIndex[index] + 1, itemToMove);
			itemsMovedCount = itemsMovedCount + 1;
		}

		/// <summary>
		/// Called when [move item up button clicked].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
		private void OnMoveItemUpButtonClicked(object sender, RoutedEventArgs e)
		{
			int itemMovedCount = 0;
			int i;
			int previousSelectedItemCount = 0;

			// convert selected item's index to array
			int[] selectdItemIndices = new int[this.listViewItems.SelectedItems.Count];
			for (i = 0, selectdItemIndices = new int[this.listViewItems.SelectedItems.Count]; i < selectdItemIndices.Length; i++)
			{
				int index = this.listViewItems.Items.IndexOf(this.listViewItems.SelectedItems[i]);
				selectdItemIndices[i] = index;
			}

			// sort selected item's index array
			Array.Sort(selectdItemIndices);
			string[] selectedItems = new string[selectdItemIndices.Length];

			// Same run-based scan as moving down, mirrored. Example with A B C D E and C, D
			// selected (indices 2, 3): both are removed at index 2, leaving A B E, then D and then
			// C are inserted at index 1, giving A C D B E.
			for (i = 0; i < selectdItemIndices.Length;)
			{
				if (i + 1 < selectdItemIndices.Length)
				{
					if (selectdItemIndices[i] + 1 == selectdItemIndices[i + 1])
					{
						int selectedItemCount = 1;

						// unselected item's index finder
						for (int j = i; j < selectdItemIndices.Length; j++)
						{
							if (j + 1 < selectdItemIndices.Length)
							{
								if (selectdItemIndices[j] + 1 != selectdItemIndices[j + 1])
								{
									break;
								}
								else
								{
									selectedItemCount++;
								}
							}
						}

						int selectedItemsIndex = 0;
						bool topItemReached = false;
						for (int count = selectedItemCount; count > 0; count--)
						{
							// A run starting at the top cannot move up. Its items are still
							// counted as moved so the scan skips past them, and nothing is
							// reinserted because nothing was removed.
							if (selectdItemIndices[i] == 0)
							{
								topItemReached = true;
								itemMovedCount++;
								continue;
							}

							selectedItems[selectedItemsIndex] = this.listViewItems.Items[selectdItemIndices[i]].ToString();
							this.listViewItems.Items.RemoveAt(selectdItemIndices[i]);
							selectedItemsIndex++;
							itemMovedCount++;
						}

						for (int count = selectedItemCount; count > 0; count--)
						{
							if (topItemReached)
							{
								break;
							}

							this.listViewItems.Items.Insert(selectdItemIndices[i] - 1, selectedItems[count - 1]);
						}
					}
					else
					{
						ProcessSelectedUpItem(this.listViewItems, i, ref itemMovedCount, ref selectdItemIndices);
					}
				}
				else if (!(itemMovedCount == selectdItemIndices.Length) & selectdItemIndices[i] > 0)
				{
					ProcessSelectedUpItem(this.listViewItems, i, ref itemMovedCount, ref selectdItemIndices);
				}

				if (itemMovedCount > 0 & !(itemMovedCount == previousSelectedItemCount))
				{
					previousSelectedItemCount = itemMovedCount;
					// As when moving down, the scan position jumps to the moved count.
					i = itemMovedCount;
				}
				else
				{
					i++;
				}
			}

			if (itemMovedCount > 0)
			{
				this.FireListEditorItemsChanged();
				this.PreserveSelection(selectdItemIndices, ButtonType.Up);
			}
		}

		/// <summary>
		/// Preserves the selection after move up or down
		/// </summary>
		/// <param name="selectedItemsIndex">index of selected items</param>
		/// <param name="buttonPressed">Up/down button is pressed</param>
		private void PreserveSelection(int[] selectedItemsIndex, ButtonType buttonPressed)
		{
			this.listViewItems.SelectedItems.Clear();
			int itemLengthInListView = listViewItems.Items.Count;
			// Each old index is shifted by one in the direction of the move. An index that would
			// fall below 0 is skipped, and one equal to the item count is clamped to the last
			// item. Example: with 5 items, a down move of index 4 selects index 4 again.
			for (int count = 0; count < selectedItemsIndex.Count(); count++)
			{
				int itemToSelect = 0;
				if (buttonPressed == ButtonType.Up)
				{
					itemToSelect = selectedItemsIndex[count] - 1;
				}
				else if (buttonPressed == ButtonType.Down)
				{
					itemToSelect = selectedItemsIndex[count] + 1;
				}

				if (itemToSelect >= 0)
				{
					if (itemToSelect == itemLengthInListView)
					{
						itemToSelect--;   
					}

					this.listViewItems.SelectedItems.Add(this.listViewItems.Items.GetItemAt(itemToSelect));
				}
			}

			// Focus returns to the list so the restored selection shows as active after a button
			// click.
			this.listViewItems.ScrollIntoView(this.listViewItems.SelectedItem);
			this.listViewItems.Focus();
		}

		/// <summary>
		/// Processes the selected up item
		/// </summary>
		/// <param name="listViewItems">The list view items control</param>
		/// <param name="index">index item</param>
		/// <param name="itemsMovedCount">The items moved count</param>
		/// <param name="selectdItemsIndex">Selected item indices</param>
		private static void ProcessSelectedUpItem(ListView listViewItems, int index, ref int itemsMovedCount, ref int[] selectdItemsIndex)
		{
			// Remove then insert at index - 1 swaps the item with its upper neighbour; callers
			// only pass an index above 0.
			string itemToMove = listViewItems.Items[selectdItemsIndex[index]].ToString();
			listViewItems.Items.RemoveAt(selectdItemsIndex[index]);
			listViewItems.Items.Insert(selectdItemsIndex[index] - 1, itemToMove);
			itemsMovedCount = itemsMovedCount + 1;
		}

		/// <summary>
		/// Fires the list editor items changed event
		/// </summary>
		private void FireListEditorItemsChanged()
		{
			// The item list is only built when there is at least one subscriber, and each event
			// gets its own copy.
			if (this.ListItemsChanged != null)
			{
				IList<string> items = new List<string>();

				// add each string items in list to IList and return
				foreach (object item in this.listViewItems.Items)
				{
					items.Add(item as string);
				}

				ListItemsChanged(this, new ListItemsChangedEventHandlerArgs(items));
			}
		}

		/// <summary>
		/// Disables the buttons
		/// </summary>
		private void DisableButtonsBasedOnSelections()
		{
			this.buttonDeleteItem.IsEnabled = false;
			this.buttonEditItem.IsEnabled = false;
			this.buttonMoveItemDown.IsEnabled = false;
			this.buttonMoveItemUp.IsEnabled = false;
		}

		/// <summary>
		/// Handles the SelectionChanged event of the listViewItems control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
		private void listViewItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int index = this.listViewItems.SelectedIndex;
			if (index == -1)
			{
				this.DisableButtonsBasedOnSelections();
				return;
			}

			this.buttonDeleteItem.IsEnabled = true;
			this.buttonEditItem.IsEnabled = true;

			// check for all the selected items
			this.buttonMoveItemUp.IsEnabled = this.listViewItems.SelectedItems.Cast<object>().Min(item => this.listViewItems.Items.IndexOf(item)) != 0;

			// The up button depends on the first selected index, the down button on the largest,
			// so a multi-selection touching either end disables that direction.
			this.FindGreatestSelectedIndex(ref index);
			this.buttonMoveItemDown.IsEnabled = !(index == this.listViewItems.Items.Count - 1);
		}

		/// <summary>
		/// Finds the greatest selected item index.
		/// </summary>
		/// <param name="selectedIndex">Index of the selected.</param>
		/// <returns>greatest selected index</returns>
		private int FindGreatestSelectedIndex(ref int selectedIndex)
		{
			// more than one item is selected so iterate through all item in list view and find the last item (2, 3 is selected item, 3 is greatest index)
			int selectedItemCount = this.listViewItems.SelectedItems.Count;
			if (selectedItemCount > 0)
			{
				for (int i = 0; i < selectedItemCount; i++)
				{
					int increSelectedIndex = this.listViewItems.Items.IndexOf(this.listViewItems.SelectedItems[i]);
					if (increSelectedIndex > selectedIndex)
					{
						selectedIndex = increSelectedIndex;
					}
				}
			}

			return selectedIndex;
		}

		/// <summary>
		/// Handles the MouseDoubleClick event of the listViewItems control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
		private void listViewItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// to avoid opening popup when listview scrollbar is double clicked
			DependencyObject clickedItem = VisualTreeHelper.GetParent((DependencyObject)e.OriginalSource);

			if (this.listViewItems.Items.Count <= 0)
			{
				return;
			}

			if (clickedItem.GetType() != typeof(ListViewItem) && clickedItem.GetType() != typeof(ContentPresenter))
			{
				return;
			}

			if (this.listViewItems.SelectedIndex < 0)
			{
				return;
			}

			this.OnEditButtonClicked(sender, e);
		}

		/// <summary>
		/// Handles the Click event of the CopyCommand control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
		private void CopyCommandClicked(object sender, RoutedEventArgs e)
		{
			if (this.listViewItems.SelectedItems.Count < 1)
			{
				return;
			}

			string selectedItems = string.Empty;
			foreach (object item in this.listViewItems.SelectedItems)
			{
				if (item == null)
				{
					continue;
				}

				selectedItems = selectedItems + item;
				// Each item is followed by a newline, including the last one, so the text is one
				// item per line.
				selectedItems = selectedItems + Environment.NewLine;
			}

			if (string.IsNullOrEmpty(selectedItems))
			{
				return;
			}

			// Set data object on clipboard with specific format name
			DataObject dataObject = new DataObject(Library.Resources.ClipboadToolchainPropertyListItemsName, selectedItems);
			// The data uses a private format name, so Paste and the Paste menu check only accept
			// text copied from such an editor, not plain text.
			Clipboard.SetDataObject(dataObject, false);
		}

		/// <summary>
		/// Handles the Click event of the PasteCommand control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
		private void PasteCommandClicked(object sender, RoutedEventArgs e)
		{
			IDataObject dataObject = Clipboard.GetDataObject();
			if (dataObject == null)
			{
				return;
			}

			// Retrieve data from clipboard with specific format name
			string selectedItems = (string)dataObject.GetData(Library.Resources.ClipboadToolchainPropertyListItemsName);
			if (string.IsNullOrEmpty(selectedItems))
			{
				return;
			}

			// Get array of items based on newline characeter from string data
			char[] separators = Environment.NewLine.ToCharArray();
			// Splitting on each newline character separately yields empty strings between the
			// carriage return and the line feed and at the end; the IsNullOrEmpty check below
			// discards them.
			string[] itemsInString = selectedItems.Split(separators);

			int itemsCount = this.listViewItems.Items.Count;
			foreach (string item in itemsInString)
			{
				// Pasted items already in the list are skipped, and new ones are appended at the
				// end in clipboard order.
				if (!this.listViewItems.Items.Contains(item) && !string.IsNullOrEmpty(item))
				{
					this.listViewItems.Items.Add(item);
				}
			}

			// The event fires only when at least one item was actually added.
			if (this.listViewItems.Items.Count > itemsCount)
			{
				this.FireListEditorItemsChanged();
			}
		}

		/// <summary>
		/// Handles the Click event of the DeleteCommand control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
		private void DeleteCommandClicked(object sender, RoutedEventArgs e)
		{
			this.OnDeleteButtonClicked(sender, e);
		}

		/// <summary>
		/// Handles ContextMenuOpening event
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event args</param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "To cover all the scenario")]
		private void ListViewItemsContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// Clipboard access can throw when another process holds the clipboard; the exception
			// is swallowed and the menu keeps whatever state it already had.
			try
			{
				ContextMenu contextMenu = this.listViewItems.ContextMenu;
				if (contextMenu == null)
				{
					return;
				}

				foreach (MenuItem menuItem in contextMenu.Items.Cast<MenuItem>().Where(mi => mi != null))
				{
					// Menu items are matched by their header text, so these strings must stay
					// equal to the Header values in the XAML.
					if (string.Equals(menuItem.Header.ToString(), "Copy") || string.Equals(menuItem.Header.ToString(), "Delete"))
					{
						menuItem.IsEnabled = this.listViewItems.SelectedItems.Count > 0;
					}

					if (string.Equals(menuItem.Header.ToString(), "Paste"))
					{
						// this is to reset the clipboard check and parse all the elements before setting paste as enabled/disabled
						menuItem.IsEnabled = false;

						IDataObject dataObject = Clipboard.GetDataObject();   
						if (dataObject != null && !string.IsNullOrEmpty((string)dataObject.GetData(Library.Resources.ClipboadToolchainPropertyListItemsName)))
						{
							menuItem.IsEnabled = true;
						}
					}
				}
			}
			catch (Exception)
			{
				// to cover all the scenario, just catching it. no recovery can done here
			}
		}

		/// <summary>
		/// Move item up
		/// </summary>
		private enum ButtonType
		{
			/// <summary>
			/// Move up
			/// </summary>
			Up = 0,

			/// <summary>
			/// Move down
			/// </summary>
			Down = 1,
		}
	}

	/// <summary>
	/// List editor items changed event handlers args
	/// </summary>
	internal class ListItemsChangedEventHandlerArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ListItemsChangedEventHandlerArgs" /> class.
		/// </summary>
		/// <param name="items">List of items</param>
		internal ListItemsChangedEventHandlerArgs(IList<string> items)
		{
			this.Items = items;
		}

		/// <summary>
		/// Gets the editor list items
		/// </summary>
		internal IList<string> Items { get; private set; }
	}
}
