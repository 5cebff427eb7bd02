// Stand-in for the help viewer runtime (outside code, not served by any registry): a help catalog is a
// folder of XHTML topic files (one topic each: its <title>, its "Microsoft.Help.Id" and "Description"
// meta tags); a search finds the topics whose title or text has every word of the query.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Microsoft.VisualStudio.Help.Runtime
{
    public interface ITopic
    {
        string Id { get; }
        string Title { get; }
        string Description { get; }

        /// <summary>The topic's content as a stream.</summary>
        object FetchContent();
    }

    public interface ITopicCollection : IEnumerable<ITopic>
    {
        int Count { get; }
    }

    public class Topic : ITopic
    {
        private static readonly Regex TitlePattern = new Regex(@"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex TagPattern = new Regex(@"<[^>]*>", RegexOptions.Singleline);
        private readonly string file;

        internal Topic(string file)
        {
            this.file = file;
            var html = File.ReadAllText(file);
            Id = Meta(html, "Microsoft.Help.Id") ?? Path.GetFileNameWithoutExtension(file);
            var title = TitlePattern.Match(html);
            Title = title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : Id;
            Description = Meta(html, "Description");
            Text = WebUtility.HtmlDecode(TagPattern.Replace(html, " "));
        }

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }

        internal string Text { get; private set; }

        public object FetchContent()
        {
            return File.OpenRead(file);
        }

        private static string Meta(string html, string name)
        {
            var meta = Regex.Match(html, @"<meta\s+name=""" + Regex.Escape(name) + @"""\s+content=""([^""]*)""", RegexOptions.IgnoreCase);
            return meta.Success ? WebUtility.HtmlDecode(meta.Groups[1].Value) : null;
        }
    }

    public class Catalog
    {
        internal List<Topic> Topics { get; private set; }

        public bool IsOpen { get; private set; }

        /// <summary>Opens the catalog folder; a locale subfolder is used where there is one.</summary>
        public void Open(string catalogPath, string[] locales)
        {
            if (!Directory.Exists(catalogPath))
                throw new DirectoryNotFoundException("Help catalog not found: " + catalogPath);

            var folder = locales.Select(l => Path.Combine(catalogPath, l)).FirstOrDefault(Directory.Exists) ?? catalogPath;
            Topics = Directory.EnumerateFiles(folder, "*.*", SearchOption.AllDirectories)
                .Where(f => f.EndsWith(".htm", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".html", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new Topic(f))
                .ToList();
            IsOpen = true;
        }

        public void Close()
        {
            Topics = null;
            IsOpen = false;
        }
    }

    /// <summary>Narrows a search; this one lets every topic through.</summary>
    public class HelpFilter
    {
    }

    [Flags]
    public enum SearchOptions
    {
        None = 0,
    }

    public class CatalogRead
    {
        /// <summary>
        /// Topics whose title or text has every word of the query (a word ending in "*" is a prefix),
        /// title matches first; <paramref name="pageNumber"/> counts from 1.
        /// </summary>
        public ITopicCollection GetSearchResults(Catalog catalog, string query, HelpFilter filter, SearchOptions options,
            int pageSize, int pageNumber, out int totalMatches)
        {
            if (!catalog.IsOpen)
                throw new InvalidOperationException("The catalog is not open.");

            var terms = query.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Where(t => t != "*")
                .Select(t => t.EndsWith("*") ? new Regex(@"\b" + Regex.Escape(t.TrimEnd('*')), RegexOptions.IgnoreCase)
                                             : new Regex(@"\b" + Regex.Escape(t) + @"\b", RegexOptions.IgnoreCase))
                .ToList();

            var matches = catalog.Topics
                .Where(t => terms.All(r => r.IsMatch(t.Title) || r.IsMatch(t.Text)))
                .OrderBy(t => terms.All(r => r.IsMatch(t.Title)) ? 0 : 1)
                .ToList();
            totalMatches = matches.Count;
            return new TopicCollection(matches.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList());
        }

        private class TopicCollection : List<ITopic>, ITopicCollection
        {
            public TopicCollection(IEnumerable<ITopic> topics)
                : base(topics)
            {
            }
        }
    }
}
