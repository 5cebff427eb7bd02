#region Using directives

using ObvaFen.Extensibility.Toolchain;
using System;
using System.Collections.Generic;

#endregion

namespace Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards.WizardExtensions
{
    /// <summary>
    /// State object that shares the information between all the pages of the AVR wizard.
    /// </summary>
    public class AvrWizardState
    {
        #region Properties

        /// <summary>
        /// Device selected on the Device Selection page
        /// </summary>
        public string Device { get; set; }

        public Platforms Platform { get; set; }

        /// <summary>
        /// Device family on the Device Selection page
        /// </summary>
        public string DeviceFamily { get; set; }

        /// <summary>
        /// Every page receives this same instance in Initialize, so values one page sets are seen
        /// by later pages.
        /// </summary>
        public IEnumerable<string> AllowedFamilies { get; set; }

        public Predicate<string> SupportedDevicesPredicate { get; set; }

        #endregion
    }
}
