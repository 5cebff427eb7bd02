/*
 * Registers a Visual Studio package that hands out the shared wizard automation object when asked
 * for it by its automation name. Any other name is passed to the base Package implementation.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;


namespace ConvertAVRtoXC8Wizard
{
    static class GuidList
    {
        public const string guidAVRtoXC8WizardPackagePkgString = "81b1a88e-99b0-4add-a711-d57f41634b4e";
        public const string guidAVRtoXC8WizardPackageCmdSetString = "8b53a862-63db-4f94-98e5-e24879ef19c7";
        /// <summary>
        /// Parsed from the string constant above, so the string and the Guid value always hold the
        /// same identifier.
        /// </summary>
        public static readonly System.Guid guidAVRtoXC8WizardPackageCmdSet = new System.Guid(guidAVRtoXC8WizardPackageCmdSetString);
    }

    [PackageRegistrationAttribute(UseManagedResourcesOnly = true)]
    [ProvideAutomationObject(ConvertAVRtoXC8WizardAutomation.AutomationName)]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    [Guid(GuidList.guidAVRtoXC8WizardPackagePkgString)]
    public sealed class AVRtoXC8WizardPackage : Package
    {
        public AVRtoXC8WizardPackage()
	    { 
	    }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override object GetAutomationObject(string name)
        {
            // Uses an exact, case-sensitive match, so a caller must use AutomationName verbatim to
            // get the singleton.
            if (name == ConvertAVRtoXC8WizardAutomation.AutomationName)
                return ConvertAVRtoXC8WizardAutomation.Instance;
            return base.GetAutomationObject(name);
        }
    }
}
