namespace Toolchain.XC8ToolchainProvider.XC8Common.DeviceSupport
{
    using System;
    using System.IO;
    using System.Xml;
    using ObvaFen.Services;
    using ObvaFen.Services.Tracing;
    using Microsoft.VisualStudio.Shell;

    /// <summary>
    /// Represents a class to parse a PDSC file
    /// </summary>
    public class PDSCParser
    {
        /// <summary>
        /// Extracts the additional data from PDSC
        /// </summary>
        /// <param name="deviceName">Name of the device</param>
        /// <param name="pdscPath">Path of the PDSC</param>
        /// <returns>Returns the name attribute value of mchp:XC8 element from PDSC file</returns>
        public virtual string getXC8MetadataFromPDSC(string deviceName, string pdscPath)
        {
            //// Input sanity checks
            if (deviceName == null || deviceName == string.Empty)
            {
                throw new System.ArgumentException("Please provide a valid device name");
            }

            if (pdscPath == null || pdscPath == string.Empty || !File.Exists(pdscPath))
            {
                throw new System.ArgumentException("Please provide a valid pdsc path");
            }

            string name = string.Empty;

            //// Setup the XPath for the PDSC parse
            string xpathString = @"//package/devices/family/device[@Dname='"+ deviceName + @"']/environment[@name='norvador']/mchp:extension/mchp:xc8/@name";

            try
            {
                //// Load the document
                XmlDocument doc = new XmlDocument();
                // With the resolver set to null, external entities and DTDs are not fetched while
                // loading.
                doc.XmlResolver = null;
                doc.Load(pdscPath);

                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                // This URI must match the namespace the pack files declare, otherwise no node is
                // found.
                ns.AddNamespace("mchp", "http://crownking/pack-device-norvador-extension");

                //// Select the node using the xpath in the local namespace
                XmlNode node = doc.SelectSingleNode(xpathString, ns);

                if (node != null)
                {
                    name = node.Value;
                }
            }
            catch (Exception)
            {
                // Load and XPath failures are reported and an empty name is returned; argument
                // errors above still throw.
                var statusReportService = Package.GetGlobalService(typeof(SStatusReportService)) as IStatusReportService;
                statusReportService.ReportStatus(new Status(17000, StatusSeverity.Error, "Failed to load pdsc file, please provide valid pdsc file full path"));
            }
            ////if package is not <extension/> based simply return string.Empty

            return name;
        }
    }
}
