using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace ObvaFen.Project.Arduino
{
    /// <summary>
    /// The Arduino import package: registers the library import command and hands out the sketch
    /// import's automation object.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideAutomationObject(ArduinoProjectAutoImportContext.AutomationName)]
    [Guid(ArduinoPackage.guidArduinoPkgString)]
    public sealed class ArduinoPackage : Package
    {
        /// <summary>
        /// Must match the package identifier in the command table resource.
        /// </summary>
        public const string guidArduinoPkgString = "e7382907-1d85-4259-b3cf-62ae5ceff188";

        /// <summary>
        /// One object for every caller, so the values a script sets are the ones the wizard reads.
        /// </summary>
        private readonly ArduinoProjectAutoImportContext autoImportContext = new ArduinoProjectAutoImportContext();

        protected override void Initialize()
        {
            base.Initialize();
            ArduinoCommand.Initialize(this);
        }

        protected override object GetAutomationObject(string name)
        {
            if (name == ArduinoProjectAutoImportContext.AutomationName)
                return autoImportContext;
            return base.GetAutomationObject(name);
        }
    }
}
