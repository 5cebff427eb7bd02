/*
 * Holds the paths and names a conversion needs: the source project path, the parent folder and
 * name of the AVR Studio solution, and the project's folder and name. Each property reads and
 * writes its backing field with no checks, so any value, null included, is kept.
 */
namespace ProjectImport.Core.Framework
{
    public class ConversionSettings
    {
        string sourceProjectLocation;
        string avrStudioSolutionParentLocation;
        string avrStudioSolutionName;
        string avrStudioProjectLocation;
        string avrStudioProjectName;

        public string SourceProjectPath
        {
            set { sourceProjectLocation = value; }
            get { return sourceProjectLocation; }
        }

        public string AvrStudioSolutionPath
        {
            set { avrStudioSolutionParentLocation = value; }
            get { return avrStudioSolutionParentLocation; }
        }

        public string SolutionName
        {
            set { avrStudioSolutionName = value; }
            get { return avrStudioSolutionName; }
        }

        public string ProjectPath
        {
            set { avrStudioProjectLocation = value; }
            get { return avrStudioProjectLocation; }
        }

        public string ProjectName
        {
            set { avrStudioProjectName = value; }
            get { return avrStudioProjectName; }
        }
    }
}
