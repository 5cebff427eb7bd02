// State shared by the whole studio.
namespace ObvaFen.Services
{
    public static class SystemState
    {
        public static readonly ComponentActionStates GlobalComponentActionStates = new ComponentActionStates();
    }

    /// <summary>
    /// What component actions may do at the moment; a wizard that creates a project turns the
    /// opening of main files off until it is done.
    /// </summary>
    public class ComponentActionStates
    {
        public ComponentActionStates()
        {
            OpenMainFileWhenAddingComponent = true;
        }

        public bool OpenMainFileWhenAddingComponent { get; set; }
    }
}
