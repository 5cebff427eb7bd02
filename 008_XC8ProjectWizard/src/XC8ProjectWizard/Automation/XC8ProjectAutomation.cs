/*
 * Keeps one shared instance whose NewProjectDeviceName the project wizard reads as the target
 * device when the DTE suppresses UI; the package hands this instance out through
 * GetAutomationObject.
 */
using System.Runtime.InteropServices;
using System.ComponentModel.Design;

namespace XC8ProjectWizard.Automation
{
    [ComVisibleAttribute(true), ClassInterfaceAttribute(ClassInterfaceType.AutoDual)]
    public class XC8ProjectAutomation
    {
        static public XC8ProjectAutomation automation = new XC8ProjectAutomation();

        public XC8ProjectAutomation()
        {
        }

        #region ManualCreateProjectsFXProperties
        public string NewProjectDeviceName { get; set; }
        #endregion

        public static XC8ProjectAutomation Instance { get { return automation; } }

        public const string AutomationName = "XC8Project.Automation";
    }
}
