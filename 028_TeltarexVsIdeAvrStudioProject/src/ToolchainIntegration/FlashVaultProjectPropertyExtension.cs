/*
 * Holds a project's FlashVault settings (a secured flag and sizes in RAM and in flash) and
 * converts them to and from a single XML element named FlashVault with one attribute for each
 * setting. Load replaces all three values, falling back to defaults for missing attributes, and
 * Save always writes all three.
 */
using System;
using System.Xml.Linq;
using Teltarex.VsIde.AvrStudio.Utils;
namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration
{
    public class FlashVaultProjectPropertyExtension : IProjectPropertyExtension
    {
        private const string FlashVaultElementName = "FlashVault";
        private const string IsSecuredAttributeName = "IsSecured";
        private const string SizeInRamAttributeName = "SizeInRam";
        private const string SizeInFlashAttributeName = "SizeInFlash";

        public FlashVaultProjectPropertyExtension()
        {
            this.IsSecured = false;
            this.SizeInRam = 0;
            this.SizeInFlash = 0;
        }

        /// <summary>
        /// Returns the same element name that Save writes.
        /// </summary>
        public string Name { get { return FlashVaultElementName; } }

        public void Load(XElement propertyRootElement)
        {
            // Missing attributes give false and 0, so <FlashVault SizeInRam="256"/> loads as not
            // secured, 256 in RAM and 0 in flash.
            this.IsSecured = propertyRootElement.OptionalAttributeValue(IsSecuredAttributeName, false);
            this.SizeInRam = propertyRootElement.OptionalAttributeValue(SizeInRamAttributeName, 0);
            this.SizeInFlash = propertyRootElement.OptionalAttributeValue(SizeInFlashAttributeName, 0);
        }

        public XElement Save()
        {
            var flashVaultSetting = new XElement(FlashVaultElementName);
            // All three attributes are always written, so a load followed by a save fills in any
            // defaults that were missing.
            flashVaultSetting.Add(
                new XAttribute(IsSecuredAttributeName, this.IsSecured),
                new XAttribute(SizeInRamAttributeName, this.SizeInRam),
                new XAttribute(SizeInFlashAttributeName, this.SizeInFlash));
            return flashVaultSetting;

        }



        public Boolean IsSecured { get; set; }
        public Int32 SizeInRam { get; set; }
        public Int32 SizeInFlash { get; set; }
    }
}
