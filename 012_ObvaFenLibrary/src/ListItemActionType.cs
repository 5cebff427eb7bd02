/// <summary>
/// Kind of list edit; its name starts the item dialog's title.
/// </summary>
internal enum ListItemActionType
{
	Add = 0,
	Delete = 1,
	Edit = 2,
}
