/*
 * Records import results as an XML document with one Project element per converted project.
 * Callers bracket each project with WriteProjectConversionStart and WriteProjectConversionEnd.
 * Entries written between those calls go under that project, and entries written outside a bracket
 * go to a shared GeneralFailureInformation element. Save copies the embedded stylesheet next to
 * the log and then writes the XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Reflection;

namespace ProjectImporter.Core.Logging
{
    public class ConversionLog : ILoggerSink
    {
        XDocument xmlDom;
        /// <summary>
        /// The Project element that receives entries; it is null between projects, which routes
        /// entries to the general section.
        /// </summary>
        XElement currentProject;


        public const string xsltFileName = "AVRStudioConversionLog.xslt";

        public ConversionLog()
        {
            xmlDom = new XDocument();
            // Add processing instruction
            xmlDom.Add(new XProcessingInstruction("xml-stylesheet", String.Format("type='text/xsl' href='{0}'", xsltFileName)));
            xmlDom.Add(new XElement("ConversionLog"));

            // Add attributes to the "ConversionLog" element
            XElement log = xmlDom.Element("ConversionLog");
            if (log != null)
            {
                log.Add(new XAttribute("BrandName", "ObvaFen 7.0 Project ConversionLog"));
            }
        }        
        public void WriteProjectConversionStart(string projectName)
        {
            // The project name serves as both name and id; starting a new project without ending
            // the previous one leaves the earlier element with no status attribute.
            currentProject = new XElement("Project");
            currentProject.SetAttributeValue("name", projectName);
            currentProject.SetAttributeValue("id", projectName);
            xmlDom.Root.Add(currentProject);
        }

        public void Write(LogEntry message)
        {
            //  Is this a general message (before project conversion or after project conversion?
            if (currentProject == null)
            {
                AddToGeneralFailureInformation(message.ToXmlElement());
                return;
            }

            // Add a log entry for the last conversion.
            currentProject.Add(message.ToXmlElement());
        }

        /// <summary>
        /// Requires a project opened by WriteProjectConversionStart, because currentProject is
        /// dereferenced after the switch; it is cleared afterwards so later entries go to the
        /// general section.
        /// </summary>
        public void WriteProjectConversionEnd(ConversionStatus status)
        {
            // Defaults to Success, so an enum value that is not listed below is recorded as
            // Success.
            string statusString = "Success";
            switch (status)
            {
                case ConversionStatus.Success:
                    statusString = "Success";
                    break;
                case ConversionStatus.Failure:
                    statusString = "Failure";
                    break;
                case ConversionStatus.SuccessWithErrors:
                    statusString = "SuccessWithErrors";
                    break;
            }

            //Update the node with final State
            currentProject.SetAttributeValue("status", statusString);
            
            // set state to null
            currentProject = null;
        }

        public void Save(string filePath)
        {
            // The stylesheet goes into the log file's own folder, so the relative href in the
            // processing instruction resolves.
            string directoryName = Path.GetDirectoryName(filePath);
            ExtractXSLTemplate(directoryName);
            SaveLogAsXml(filePath);
        }

        public XDocument XmlDom
        {
            get { return xmlDom; }
        }


        #region Private Methods
        private void AddToGeneralFailureInformation(XElement element)
        {
            XElement generalInformation;
            IEnumerable<XElement> elements = xmlDom.Root.Elements("GeneralFailureInformation");
            // The general section is created on the first out-of-project entry and reused
            // afterwards, so the log holds at most one.
            if (elements.Count() == 0)
            {
                generalInformation = new XElement("GeneralFailureInformation");
                generalInformation.SetAttributeValue("name", "General Failure Information");
                generalInformation.SetAttributeValue("id", "GeneralFailureInformation");
                generalInformation.SetAttributeValue("status", "Failure");
                xmlDom.Root.Add(generalInformation);
            }
            else
            {
                generalInformation = elements.First();
            }


            generalInformation.Add(element);
        }

        private void SaveLogAsXml(string filePath)
        {
            using (XmlTextWriter xmlWriter = new XmlTextWriter(filePath, Encoding.Default))
            {
                xmlWriter.Formatting = Formatting.Indented;
                xmlDom.WriteTo(xmlWriter);
            }
        }

        private void ExtractXSLTemplate(string directoryName)
        {
            string filePath = Path.Combine(directoryName, xsltFileName);

            using (Stream input = Assembly.GetExecutingAssembly().GetManifestResourceStream("ProjectImporter.Core.Logging." + xsltFileName))
            using (FileStream output = new FileStream(filePath, FileMode.Create))
            {
                CopyStream(input, output);
            }
        }

        private void CopyStream(Stream input, FileStream output)
        {
            byte[] buffer = new byte[8192];
            int count;

            // Reads 8192-byte chunks until Read returns 0; writing only count bytes keeps a short
            // last chunk exact.
            while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, count);
            }
        }
        #endregion

    }
}
