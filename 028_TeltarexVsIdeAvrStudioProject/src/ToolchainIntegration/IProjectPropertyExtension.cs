/*
 * Named project property extension that loads from and saves to XML.
 */
namespace Teltarex.VsIde.AvrStudio.Project.ToolchainIntegration
{
    using System.Xml.Linq;

    public interface IProjectPropertyExtension
    {
        string Name { get; }

        void Load(XElement propertyRootElement);

        XElement Save();
    }
}
