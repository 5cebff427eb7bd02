/*
 * Holds the attributes of one component file, set once in the constructor and serialized with the
 * data contract serializer. Only the content hash can change afterwards, through
 * SetFileContentHash.
 */
using System.Runtime.Serialization;
using ObvaFen.Services.Pack;

namespace Teltarex.VsIde.ObvaFen.LocalComponentManagement
{
    [DataContract( Namespace = "TeltarexPackComponentManagement" )]
    public class FileInfo : IFileInfo
    {
        /// <summary>
        /// Every argument is optional and defaults to null; selectC is stored as SelectString and
        /// src as SourcePath.
        /// </summary>
        public FileInfo(string absolutePath = null, string attribute = null, string category = null,
            string condition = null, string fileVersion = null, string name = null, string selectC = null,
            string src = null, string fileContentHash = null)
        {
            AbsolutePath = absolutePath;
            Attribute = attribute;
            Category = category;
            Condition = condition;
            FileVersion = fileVersion;
            Name = name;
            SelectString = selectC;
            SourcePath = src;
            FileContentHash = fileContentHash;
        }

        /// <summary>
        /// Private setters are enough here, because the data contract serializer sets members
        /// marked DataMember directly when reading.
        /// </summary>
        [DataMember]
        public string AbsolutePath { get; private set; }

        [DataMember]
        public string Attribute { get; private set; }

        [DataMember]
        public string Category { get; private set; }

        [DataMember]
        public string Condition { get; private set; }

        [DataMember]
        public string FileVersion { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string SelectString { get; private set; }

        [DataMember]
        public string SourcePath { get; private set; }

        [DataMember]
        public string FileContentHash { get; private set; }

        /// <summary>
        /// Lets the hash be filled in or replaced after the other attributes are fixed.
        /// </summary>
        public void SetFileContentHash(string fileContentHash)
        {
            FileContentHash = fileContentHash;
        }
    }
}
