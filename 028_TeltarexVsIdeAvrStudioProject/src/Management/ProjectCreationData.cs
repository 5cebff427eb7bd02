/*
 * Holds the inputs for creating one project: name, file extension, template XML and a replacement
 * dictionary, all set once by the constructor and read-only from outside.
 */
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    public class ProjectCreationData
    {
        public string Name
        {
            get;
            private set;
        }

        public string TemplateXml
        {
            get;
            private set;
        }

        public IDictionary<string, string> ReplacementDictionary
        {
            get;
            private set;
        }

        public string Extension
        {
            get;
            private set;
        }

        /// <summary>
        /// The id becomes Name, and the dictionary reference is kept as given.
        /// </summary>
        public ProjectCreationData(string id, string extension, string templateXml, IDictionary<string, string> replacementDictionary)
        {
            this.Name = id;
            this.TemplateXml = templateXml;
            this.ReplacementDictionary = replacementDictionary;
            this.Extension = extension;
        }
    }
}
