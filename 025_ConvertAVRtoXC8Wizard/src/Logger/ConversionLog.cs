/*
 * Builds a project conversion log in memory as XML and writes it to disk. The root ConversionLog
 * element gets a Project child for each WriteProjectConversionStart call. Entries written between
 * that call and WriteProjectConversionEnd go into that Project element. Entries written outside
 * such a pair go to a single shared GeneralFailureInformation element. Save first writes the
 * embedded XSLT stylesheet into the log's directory and then writes the XML, which points to that
 * stylesheet by a relative name.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Reflection;
using System.Xml;

namespace ConvertAVRtoXC8Wizard.Logger
{
    class ConversionLog : ILoggerSink
    {
        public const string xsltFileName = "ProjectConversionLog.xslt";
        private readonly XDocument xmlDom;
        /// <summary>
        /// Null between projects; Write uses this to decide where an entry goes.
        /// </summary>
        private XElement currentProject;

        public ConversionLog()
        {
            xmlDom = new XDocument();
            // The href is relative, so the stylesheet must sit next to the log file; Save arranges
            // this by extracting it into the same directory.
            xmlDom.Add(new XProcessingInstruction("xml-stylesheet", string.Format("type='text/xsl' href='{0}'", xsltFileName)));
            xmlDom.Add(new XElement("ConversionLog"));

            var element = xmlDom.Element("ConversionLog");
            if (element != null)
            {
                element.Add(new XAttribute("BrandName", "AVR GCC to XC8 Project Conversion Log"));
            }
        }

        public XDocument XmlDom
        {
            get { return xmlDom; }
        }

        public void WriteProjectConversionStart(string projectName)
        {
            // Called for each project conversion - create a new project element
            currentProject = new XElement("Project");
            // Both attributes take the project name, so two projects with the same name produce
            // elements with the same id.
            currentProject.SetAttributeValue("name", projectName);
            currentProject.SetAttributeValue("id", projectName);
            xmlDom.Root.Add(currentProject);
        }

        public void Write(LogEntry message)
        {
            if (currentProject == null)
            {
                // Reached for entries written before any start call or after an end call.
                AddToGeneralFailureInformation(message.ToXmlElement());
            }
            else
            {
                currentProject.Add(message.ToXmlElement());
            }
        }

        public void WriteProjectConversionEnd(ConversionStatus status)
        {
            // Kept as the result if the status is not one of the three handled values.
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
            // Requires a preceding WriteProjectConversionStart, because currentProject is
            // dereferenced here.
            currentProject.SetAttributeValue("status", statusString);
            // Resets the state so later entries fall through to GeneralFailureInformation until
            // the next start call.
            currentProject = null;
        }

        public void Save(string filePath)
        {
            // For a bare file name this yields an empty string, so the stylesheet lands in the
            // current working directory, which is where the relative file path also resolves.
            string directoryName = System.IO.Path.GetDirectoryName(filePath);
            // Written before the XML, and overwritten on every save because the file is opened
            // with FileMode.Create.
            ExtractXSLTemplate(directoryName);
            SaveLogAsXml(filePath);
        }

        /// <summary>
        /// In case of exceptions, the log entry is added to "GeneralFailureInformation" project
        /// </summary>
        /// <param name="element"></param>
        void AddToGeneralFailureInformation(XElement element)
        {
            XElement generalFailure;
            var generalFailures = xmlDom.Root.Elements("GeneralFailureInformation");

            // Reuses the first existing element, so every stray entry gathers under one node whose
            // status is fixed at Failure.
            if (generalFailures.Count() != 0)
            {
                generalFailure = generalFailures.First();
            }
            else
            {
                generalFailure = new XElement("GeneralFailureInformation");
                generalFailure.SetAttributeValue("name", "General Failure Information");
                generalFailure.SetAttributeValue("id", "GeneralFailureInformation");
                generalFailure.SetAttributeValue("status", "Failure");
                xmlDom.Root.Add(generalFailure);
            }
            generalFailure.Add(element);
        }

        void SaveLogAsXml(string filePath)
        {
            // Encoding.Default is the system's active ANSI code page, not UTF-8.
            using (XmlTextWriter textWritter = new XmlTextWriter(filePath, System.Text.Encoding.Default))
            {
                textWritter.Formatting = Formatting.Indented;
                xmlDom.WriteTo(textWritter);
            }
        }

        void ExtractXSLTemplate(string directoryName)
        {
            var filePath = System.IO.Path.Combine(directoryName, xsltFileName);

            // The resource name must match the embedded resource exactly; if no such resource
            // exists, the stream is null and the copy below fails.
            using (var xmlTransformationTemplateStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ConvertAVRtoXC8Wizard.Logger.ProjectConversionLog.xslt"))
            {
                using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
                {
                    CopyStream(xmlTransformationTemplateStream, fileStream);
                }
            }
        }

        private void CopyStream(Stream input, FileStream output)
        {
            // Copies in 8 KB chunks until Read returns 0, which signals the end of the stream.
            byte[] buffer = new byte[8192];
            int length;
            while ((length = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, length);
            }
        }
    }
}
