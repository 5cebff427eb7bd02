/*
 * Kinds of action: adding, removing, backing up, or none at all.
 */
namespace Acme.Actions.ActionInfo
{
    public enum ActionType
    {
        Add,
        Remove,
        Backup,
        None
    }
}
