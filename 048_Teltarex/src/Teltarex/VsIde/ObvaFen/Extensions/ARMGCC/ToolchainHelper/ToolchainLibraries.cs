/*
 * Maps each platform name to the library names listed for it in an XML resource. The static
 * constructor loads that resource once, on first use of ToolchainLibraries. Library is the element
 * type XmlSerializer reads, Initialize groups the entries by Platform, and GetLibrariesToInclude
 * looks up one platform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.Toolchain;

namespace Teltarex.VsIde.ObvaFen.Extensions.ARMGCC.ToolchainHelper
{
    public class Library
    {
        [XmlElement("LibraryName")]
        public string LibraryName { get; set; }

        [XmlElement("Platform")]
        public string Platform { get; set; }
    }

    public static class ToolchainLibraries
    {
        #region Fields

        private static Dictionary<string, List<string>> _librariesToInclude;
        #endregion

        #region Constructors
        static ToolchainLibraries()
        {
            // The file is read from BaseDirectory plus Resources\ToolchainLibrariesARM.xml. An
            // exception thrown here surfaces as TypeInitializationException whenever the class is
            // used.
            Initialize(Path.Combine(CompilerToolchainBase.BaseDirectory, "Resources\\ToolchainLibrariesARM.xml"));
        }

        #endregion
        #region Private Methods

        private static void Initialize(string xmlToLoad)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<Library>));

            // If the file is absent the map stays null, and GetLibrariesToInclude then returns an
            // empty list for any platform.
            if (File.Exists(xmlToLoad))
            {
                _librariesToInclude = new Dictionary<string, List<string>>();
                List<Library> libraries;

                using (TextReader reader = new StreamReader(xmlToLoad))
                {
                    libraries = (List<Library>)serializer.Deserialize(reader);
                }

                foreach (Library library in libraries)
                {
                    // Platform keys compare case-sensitively. A LibraryName repeated for one
                    // platform is added again, and an entry with no Platform makes ContainsKey
                    // throw.
                    if (_librariesToInclude.ContainsKey(library.Platform))
                    {
                        _librariesToInclude[library.Platform].Add(library.LibraryName);
                    }
                    else
                    {
                        _librariesToInclude.Add(library.Platform, new List<string> { library.LibraryName });
                    }
                }

            }
        }

        #endregion
        #region Public Methods

        public static IEnumerable<string> GetLibrariesToInclude(string platform)
        {
            List<string> libraries = new List<string>();

            // An unknown platform throws ArgumentException; a known one returns the stored list
            // itself.
            if(_librariesToInclude != null && !_librariesToInclude.TryGetValue(platform, out libraries))
            {
                throw new ArgumentException("platform not present : " + platform);
            }
            return libraries; 
        }
        #endregion
    }
}
