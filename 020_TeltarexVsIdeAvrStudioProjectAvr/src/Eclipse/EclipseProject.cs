/*
 * Reads an Eclipse .project file and exposes the project name, referenced projects, natures,
 * linked resources and active build configuration it declares. The folder constructor parses the
 * file at once, and the parse steps fill private lists and ProjectInformation, which records
 * whether the project is usable and whether it is C++. ProjectInformation is a mutable struct held
 * in a public field, so CProject and workspace code can set or replace its flags directly. The
 * parameterless constructor leaves everything unparsed, for placeholder entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Avr32;

namespace Teltarex.VsIde.AvrStudio.Project.Avr32StudioProjectImporter.Eclipse
{
    /// <summary>
    /// Validity and language flags for one project; as a struct it is copied on assignment, so only
    /// changes made through the owner's field stick.
    /// </summary>
    public struct ProjectInfo
    {
        public bool IsInvalidProject;
        public string InvalidProjectReason;
        public bool IsCppProject;
        public ProjectInfo(bool isInvalidProject, string reason = "", bool isCppProject=false)
        {
            IsInvalidProject = isInvalidProject;
            InvalidProjectReason = reason;
            IsCppProject = isCppProject;
        }


    }
    public class EclipseProject
    {
        #region Members

        private const string projectFileName = ".project";
        private const string projectdescriptionNaturesXPath = "projectDescription/natures/nature";
        private const string projectNameXPath = "projectDescription/name";
        private const string projectlinkedfileXPath = "projectDescription/linkedResources/link";
        private const string ActiveConfigurationXPath = "projectDescription/buildSpec/buildCommand/arguments/dictionary[key='org.eclipse.cdt.make.core.buildLocation']/value";
        private List<string> natures = new List<string>();
        /// <summary>
        /// Pairs of (link name inside the project, target location or file name).
        /// </summary>
        private List<Tuple<string, string>> linkedfiles = new List<Tuple<string, string>>();
        private List<string> referencedProjects = new List<string>();

        private readonly string projectFilePath;
        /// <summary>
        /// A field, not a property, so callers can set its members in place.
        /// </summary>
        public ProjectInfo ProjectInformation;
        #endregion

        /// <summary>
        /// Leaves the path, name and ProjectInformation at their defaults; callers fill the fields
        /// they need.
        /// </summary>
        public EclipseProject()
        {
         
        }

        public EclipseProject(DirectoryInfo directoryInfo)
        {
            ProjectDirectoryInfo = directoryInfo;
            projectFilePath = Path.Combine(directoryInfo.FullName, projectFileName);
            ParseProjectFile();
        }

        public DirectoryInfo ProjectDirectoryInfo { get; set; }

        public IEnumerable<string> Natures
        {
            get
            {
                return natures;
            }
        }

        public IEnumerable<Tuple<string, string>> LinkedFiles
        {
            get
            {
                return linkedfiles;
            }
        }
        public IEnumerable<string> ProjectReferences
        {
            get
            {
                return referencedProjects;
            }
        }

        public string ProjectName { get; private set; }

        public string ProjectDirectoryName
        {
            get
            {
                return ProjectDirectoryInfo.Name;
            }
        }

        public string ActiveConfiguration { get; private set; }

        private void ParseProjectFile()
        {
            // A missing or unreadable .project throws here; only malformed XML is caught and
            // turned into an invalid-project flag.
            using (FileStream fStream = new FileStream(projectFilePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    var doc = new XmlDocument();
                    doc.Load(fStream);
                    ParseProjectFileName(doc);
                    ParseProjectReferences(doc);
                    ParseNatures(doc);
                    // Must follow ParseNatures, whose list it reads, and it replaces
                    // ProjectInformation entirely. Later steps still run for an invalid project.
                    CheckForValidProject();
                    ParseActiveConfiguration(doc);
                    ParseProjectLinkedFiles(doc);
                }
                catch (XmlException)
                {
                    // If Load fails, ProjectInformation still holds default values, so
                    // IsCppProject stays false.
                    ProjectInformation.IsInvalidProject = true;
                    ProjectInformation.InvalidProjectReason = "Invalid .Project File";
                }
            }
        }

        private void ParseActiveConfiguration(XmlDocument doc)
        {
            XmlNodeList configurations = doc.SelectNodes(ActiveConfigurationXPath);
            if (configurations.Count > 0)
            {
                string value = configurations[0].InnerText;
                // Keeps the text after the last '/', minus trailing braces:
                // '${workspace_loc:/proj/Debug}' gives 'Debug'. Only the first match counts, and
                // without a '/' ActiveConfiguration stays null.
                int separatorIndex = value.LastIndexOf("/");
                if (separatorIndex != -1)
                {
                    ActiveConfiguration = value.Substring(separatorIndex + 1);
                    ActiveConfiguration = ActiveConfiguration.TrimEnd('}');
                }
            }
        }
        
        private void CheckForValidProject()
        {
            ProjectInformation = new ProjectInfo(false, "", false);
            if (natures != null)
            {
                // A project with no natures, or none equal to the managed build nature, is marked
                // unsupported and skips the C++ check.
                if (!natures.Any((nature) => { return nature == Avr32Constants.managedBuildNature || nature == Avr32Constants.managedBuildNature; }))
                {
                    ProjectInformation.IsInvalidProject = true;
                    ProjectInformation.InvalidProjectReason = "Unsupported Project Nature";
                    return;
                }

                // C++ is decided by the presence of the cc nature alone.
                if (natures.Any((nature) => { return nature == Avr32Constants.ccNature; }))
                {
                    ProjectInformation.IsCppProject = true;
                }

            }
        }

        private void ParseProjectLinkedFiles(XmlDocument doc)
        {
            XmlNodeList links = doc.SelectNodes(projectlinkedfileXPath);
            if (links.Count > 0)
            {
                foreach (XmlNode link in links)
                {
                    string name;
                    // Links without a name are ignored. A location is kept whole; otherwise only
                    // the file name of locationURI is kept, e.g. 'VAR/dir/x.c' gives 'x.c'. A link
                    // with neither is skipped.
                    XmlNode linkedResourceName = link.SelectSingleNode("name");
                    if (linkedResourceName != null)
                    {
                        string linkName = linkedResourceName.InnerText;
                        XmlNode location = link.SelectSingleNode("location");
                        if (location != null)
                        {
                            name = location.InnerText;
                        }
                        else
                        {
                            XmlNode locationUri = link.SelectSingleNode("locationURI");
                            if (locationUri == null)
                            {
                                continue;
                            }
                            name = Path.GetFileName(locationUri.InnerText);
                        }
                        linkedfiles.Add(new Tuple<string, string>(linkName, name));
                    }
                }

            }
        }

        private void ParseProjectFileName(XmlDocument doc)
        {
            // ProjectName stays null when the element is missing.
            XmlNode projectName = doc.SelectSingleNode(projectNameXPath);
            if (projectName != null)
            {
                this.ProjectName = projectName.InnerText;
            }
        }

        private void ParseNatures(XmlDocument doc)
        {
            foreach (XmlNode node in doc.SelectNodes(projectdescriptionNaturesXPath))
            {
                natures.Add(node.InnerText);
            }
        }

        /// <summary>
        /// Only tests that an entry named .project exists; any exception counts as not a project.
        /// </summary>
        public static bool IsProjectDirectory(DirectoryInfo dirInfo)
        {
            try
            {
                return dirInfo.EnumerateFileSystemInfos(projectFileName).Any();
            }
            catch (Exception)
            { 
                return false;
            }
        }

        private void ParseProjectReferences(XmlDocument doc)
        {
            foreach (XmlNode node in doc.SelectNodes("projectDescription/projects/project"))
            {
                var projectReference = node.InnerText;
                // Empty project elements are skipped; duplicates are kept.
                if (!string.IsNullOrEmpty(projectReference))
                {
                    referencedProjects.Add(projectReference);
                }
            }
        }


    }
}
