// Stand-in for the help viewer's catalog runtime (outside code, not served by any registry): a
// catalog is a folder that is opened for a set of locales; no help index is read here, so a search
// finds no topics.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.VisualStudio.Help.Runtime
{
    public enum SearchOptions
    {
        None = 0
    }

    public class HelpFilter : Dictionary<string, string>
    {
    }

    public interface ITopic
    {
        string Id { get; }

        string Title { get; }

        string Description { get; }

        object FetchContent();
    }

    public class Topic : ITopic
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public virtual object FetchContent()
        {
            return null;
        }
    }

    public class TopicCollection : List<Topic>
    {
    }

    public class Catalog
    {
        public bool IsOpen { get; private set; }

        public string Path { get; private set; }

        /// <summary>
        /// A catalog folder that does not exist cannot be opened.
        /// </summary>
        public void Open(string catalogPath, string[] locales)
        {
            if (!Directory.Exists(catalogPath))
            {
                throw new DirectoryNotFoundException(catalogPath);
            }
            Path = catalogPath;
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }
    }

    public class CatalogRead
    {
        public TopicCollection GetSearchResults(Catalog catalog, string query, HelpFilter filter, SearchOptions options, int pageSize, int pageNumber, out int totalMatches)
        {
            if (catalog == null || !catalog.IsOpen)
            {
                throw new InvalidOperationException("The catalog is not open.");
            }
            totalMatches = 0;
            return new TopicCollection();
        }
    }
}
