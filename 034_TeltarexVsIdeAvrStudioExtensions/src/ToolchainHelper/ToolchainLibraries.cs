using System;
using System.Collections.Generic;
using System.IO;
#if AVRASF
using AvrGccToolchainSupportPack.AvrStudio.Extensions.AVRGCC.Toolchain;
#else
using Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.Toolchain;
#endif
using System.Xml.Serialization;

/* Sample of serialized file content

<?xml version="1.0"?>
    <ArrayOfLibrary>
        <Library>
            <LibraryName>libattiny13a.a</LibraryName>
            <Platform>X8</Platform>            
        </Library>
        <Library>
            <LibraryName>libattiny43U.a</LibraryName>
            <Platform>X8E</Platform>            
        </Library>
    </ArrayOfLibrary>

 */

namespace Teltarex.VsIde.AvrStudio.Extensions.AVRGCC.ToolchainHelper
{
    public class Library
    {

        /// <summary>
        /// Library file name
        /// </summary>
        [XmlElement("LibraryName")]
        public String LibraryName { get; set; }

        /// <summary>
        /// Platform which supports the library. One library might support multiple platforms.
        /// </summary>
        [XmlElement("Platform")]
        public String Platform { get; set; }      
    }

    /// <summary>
    /// Provides utility methods to get list toolchain libraries
    /// </summary>
    public static class ToolchainLibraries
    {
        /// <summary>
        /// A dictionary where,
        /// key is platform on which a library can be used with and
        /// value is a list of libraries which support the key value platform.
        /// </summary>
        private static Dictionary<string, List<string>> _librariesToInclude;

        /// <summary>
        /// Static Constructor
        /// </summary>
        static ToolchainLibraries()
        {
            String path = Path.Combine(GccToolchainMetadataProvider.LocalPath(), @"Resources\ToolchainLibraries.xml");
            Initialize(path);
        }

        /// <summary>
        /// Intializes the list based on the serialized xml
        /// </summary>
        /// <param name="xmlToLoad">Path to serialized library list xml</param>
        private static void Initialize(string xmlToLoad)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<Library>));
            if (File.Exists(xmlToLoad))
            {
                _librariesToInclude = new Dictionary<string, List<string>>();
                List<Library> deserializedList;
                using (TextReader reader = new StreamReader(xmlToLoad))
                {
                    deserializedList = (List<Library>)serializer.Deserialize(reader);
                }

                foreach (Library libraryInfo in deserializedList)
                {
                    if (_librariesToInclude.ContainsKey(libraryInfo.Platform))
                    {
                        _librariesToInclude[libraryInfo.Platform].Add(libraryInfo.LibraryName);
                    }
                    else
                    {
                        _librariesToInclude.Add(libraryInfo.Platform, new List<string>() { libraryInfo.LibraryName });
                    }
                }
            }
           
        }

        /// <summary>
        /// Gets the list of supported libraries for the given platform
        /// </summary>
        /// <returns>list of libraries for the given platform</returns>
        public static IEnumerable<string> GetLibrariesToInclude(string platform)
        {
            List<string> value;
            if (!_librariesToInclude.TryGetValue(platform, out value))
            {
                throw new ArgumentException("platform not present : " + platform);
            }
            else
            {
                return value;
            }
        }
    }
}
