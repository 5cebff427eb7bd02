namespace Teltarex.VsIde.AvrStudio.Project.Assembler
{
    using Teltarex.VsIde.AvrStudio.Project.AvrProjectWizards;

    using Microsoft.VisualStudio.TemplateWizard;

    /// <summary>
    /// The assembler project template wizard: a template wizard that shows the device selection pages.
    /// </summary>
    public interface IAssemblerProjectWizard<T> : IWizard, IAvrWizard<T>
    {
    }
}
