/*
 * Holds one action's log status and its description text.
 */
namespace Acme.Actions.ActionInfo
{
    public class ComponentActionLogInfo
    {
        public LogStatus Status;
        public string StatusDescription;
    }
}
