/*
 * A COM-visible singleton that carries a device name and a project file path between callers; the
 * wizard reads ProjectFilePath from it when its UI is suppressed.
 */
namespace ConvertAVRtoXC8Wizard
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class ConvertAVRtoXC8WizardAutomation
    { 
        public const string AutomationName = "ConvertAVRtoXC8WizardAutomation.Automation";
        /// <summary>
        /// Instance returns whatever this public field holds, so reassigning the field changes the
        /// object every caller sees.
        /// </summary>
        static public ConvertAVRtoXC8WizardAutomation automation = new ConvertAVRtoXC8WizardAutomation();
        public string NewProjectDeviceName { get; set; }
        public string ProjectFilePath { get; set; }
        
        public static ConvertAVRtoXC8WizardAutomation Instance
        {
            get 
            {
                return automation; 
            }
        }
     }
}
