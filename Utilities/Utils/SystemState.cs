// State shared by the project system and the component actions for the running session.
namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class SystemState
    {
        private static readonly ComponentActionStates componentActionStates = new ComponentActionStates();

        public static ComponentActionStates GlobalComponentActionStates
        {
            get { return componentActionStates; }
        }
    }

    public class ComponentActionStates
    {
        public ComponentActionStates()
        {
            OpenMainFileWhenAddingComponent = true;
        }

        /// <summary>
        /// Cleared by a wizard that opens its own files while it adds components; set again when it ends.
        /// </summary>
        public bool OpenMainFileWhenAddingComponent { get; set; }
    }
}
