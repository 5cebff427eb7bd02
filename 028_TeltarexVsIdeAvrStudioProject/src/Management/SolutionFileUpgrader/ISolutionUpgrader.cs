/*
 * Steps for upgrading a legacy solution: clone an old project file, build its upgraded solution
 * entry, and read the project's language.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.SolutionFileUpgrader
{
    public interface ISolutionUpgrader
    {
        bool CloneOldProjectFile(string language, string projectPath);

        string ConstructUpgradedProjectEntryInSolutionFile(string languge, string projectName, string projectPath, string projectGuid);

        string GetLanguageFromOldProjectFile(string projectFile);
    }
}
