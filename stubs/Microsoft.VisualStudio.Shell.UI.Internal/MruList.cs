// Stand-in for the shell's internal UI library (outside code, not served by any registry): the start
// page's data source and its list of recent projects, newest first.
using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Microsoft.VisualStudio.PlatformUI
{
    /// <summary>The data of the start page.</summary>
    public class StartPageDataSource
    {
    }

    /// <summary>A recent project; equal when the paths are (case aside).</summary>
    public class ProjectMruItem : IEquatable<ProjectMruItem>
    {
        private ProjectMruItem(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        internal static ProjectMruItem Create(string path)
        {
            return new ProjectMruItem(path);
        }

        public bool Equals(ProjectMruItem other)
        {
            return other != null && string.Equals(Path, other.Path, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ProjectMruItem);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Path ?? string.Empty);
        }
    }

    /// <summary>A list of recent items, newest first; the items are made by the item type's Create(string).</summary>
    public class MruList<T>
    {
        private static readonly Func<string, T> create = (Func<string, T>)Delegate.CreateDelegate(typeof(Func<string, T>),
            typeof(T).GetMethod("Create", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null));

        private readonly ObservableCollection<T> internalCollection = new ObservableCollection<T>();

        public static MruList<T> Instance { get; } = new MruList<T>();

        /// <summary>Puts the item first, moving it there when it is in the list already.</summary>
        public void AddItem(string path)
        {
            var item = create(path);
            var index = internalCollection.IndexOf(item);
            if (index >= 0)
                internalCollection.Move(index, 0);
            else
                internalCollection.Insert(0, item);
        }

        public void RemoveItemAt(int index)
        {
            internalCollection.RemoveAt(index);
        }
    }
}
