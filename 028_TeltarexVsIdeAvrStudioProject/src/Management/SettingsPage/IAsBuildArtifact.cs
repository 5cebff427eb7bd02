/*
 * Describes a build artifact: its type, output prefix, file extension and whether the type may be
 * changed.
 */
namespace Teltarex.VsIde.AvrStudio.Project.Management.SettingsPage
{
    public interface IAsBuildArtifact
    {
        string ArtifactType { get; set; }

        string ArtifactOutputPrefix { get; }

        string Extension { get; }

        bool AllowArtifactChange { get; }
    }
}
