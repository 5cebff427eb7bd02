// The start page's list of recently used solutions and projects.
namespace ObvaFen.Services
{
    public interface SStartPageMRUList
    {
    }

    public interface IStartPageMRUList
    {
        void Add(string fullPathToFile);
        void Remove(string fullPathToFile);
    }
}
