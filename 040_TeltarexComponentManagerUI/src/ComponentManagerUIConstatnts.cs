/*
 * Holds the mode name strings that this component manager UI defines for device switch, project
 * upgrade and version switch.
 */
namespace Teltarex.ComponentManagerUI
{
   public static class ComponentManagerUIConstatnts
    {
        public const string Mode_DeviceChange = "DeviceSwitch";
        public const string Mode_ProjectUpgrade = "ProjectUpgrade";
        public const string Mode_ComponentVersionSwitch = "ComponentVersionSwitch";
    }
}
