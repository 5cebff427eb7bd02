namespace ObvaFen.Library.Toolchain
{
	/// <summary>
	/// Delegate for ListItemsChangedEvent
	/// </summary>
	internal delegate void ListItemsChangedEventHandler(object sender, ListItemsChangedEventHandlerArgs args);
}
