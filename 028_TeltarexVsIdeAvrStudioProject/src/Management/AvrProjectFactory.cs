namespace Teltarex.VsIde.AvrStudio.Project.Management
{
    using System;
    using System.Collections.Generic;

    public static class AvrProjectFactory
    {
        #region Private fields

        /// <summary>
        /// A static map shared by all callers and keyed by ProjectCreationData.Name. Dictionary is
        /// not thread-safe, so registration and creation must not run at the same time on different
        /// threads.
        /// </summary>
        private static readonly Dictionary<string, ProjectCreationData> ProjectNameDataMap = new Dictionary<string, ProjectCreationData>();

        #endregion

        #region Public methods

        /// <summary>
        /// This method returns an object of type AvrProject
        /// </summary>
        /// <param name="key">Project Type</param>
        /// <returns>AVR project of given key</returns>
        public static AvrProject Create(string key)
        {
            // An unregistered key throws KeyNotFoundException.
            return CreateAvrProject(ProjectNameDataMap[key]);
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// This method does templating operation on project file, only supply 
        /// the template file and value and it returns the templated string of the project
        /// </summary>
        private static AvrProject CreateAvrProject(ProjectCreationData projectData)
        {
            var avrProject = new AvrProject(projectData.TemplateXml);
            // Each call parses the template again, so projects never share a document.
            avrProject.ExpandTemplateParameters(projectData.ReplacementDictionary);

            avrProject.Extension = projectData.Extension;

            return avrProject;
        }

        /// <summary>
        /// This interface is designed to enable new project to be added to the factory without modifying this class
        /// </summary>
        public static void Register(ProjectCreationData data)
        {
            // First registration wins: a later entry with the same name is ignored silently. A
            // null name throws ArgumentNullException.
            if (!ProjectNameDataMap.ContainsKey(data.Name))
            {
                ProjectNameDataMap[data.Name] = data;
            }
        }

        /// <summary>
        /// Supports deregistration of all types, restore to initial state, useful for unit test
        /// </summary>
        public static void Clear()
        {
            ProjectNameDataMap.Clear();
        }

        #endregion
    }
}
