// Stand-in for the managed project framework (outside code, not served by any registry): the
// processor that a project node runs over the file templates it adds.
namespace Microsoft.VisualStudio.Project
{
    public abstract partial class ProjectNode
    {
        private readonly TokenProcessor fileTemplateProcessor = new TokenProcessor();

        public TokenProcessor FileTemplateProcessor
        {
            get { return fileTemplateProcessor; }
        }
    }
}
