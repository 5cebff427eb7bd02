namespace Eldalor.DevStore.Client.Component
{
    internal abstract partial class AsyncTreeNode
    {
        /// <summary>
        /// Loads the given page (1-based) in the background.
        /// </summary>
        public virtual void LoadPage(int pageNumber)
        {
            this.LoadPageAsync(pageNumber);
        }
    }
}
