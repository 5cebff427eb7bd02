/*
 * Log status levels, with INFO as the only defined value.
 */
namespace Acme.Actions.ActionInfo
{
    public enum LogStatus
    {
        INFO
    }
}
