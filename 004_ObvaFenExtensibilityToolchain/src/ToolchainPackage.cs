namespace ObvaFen.Extensibility.Toolchain
{
    using System;

    /// <summary>
    /// An instance of this class defines a toolchain package. This class also provides for serialization.
    /// </summary>
    [Serializable]
    public sealed class ToolchainPackage : IEquatable<ToolchainPackage>
    {
        /// <summary>
        /// These three fields are the serialized state. Only the constructor writes them, so a
        /// package does not change after creation.
        /// </summary>
        private string basePath;
        private string name;
        private bool readOnly;

        /// <summary>
        /// The base path where the toolchain installed.
        /// </summary>
        public string BasePath
        {
            get
            {
                return this.basePath;
            }
        }

        /// <summary>
        /// Name to give the toolchain. This will be essentially the name shown in the drop-down lists shown when a new
        /// project is created.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Installations may take place when Teltarex Studio is installed on top of the installation directory. This option
        /// allows us to set the package to be read-only, meaning that it can be picked up from the registry the next time
        /// the IDE is started up and used.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
        }

        /// <summary>
        /// Constructor for this package.
        /// </summary>
        /// <param name="name">Packagename to set</param>
        /// <param name="basePath">The base path to set</param>
        /// <param name="readOnly">Flag to set this as a read-only package</param>
        public ToolchainPackage(string name, string basePath, bool readOnly)
        {
            // Empty strings are rejected as well. Both checks throw ArgumentNullException naming
            // the parameter.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (string.IsNullOrEmpty(basePath))
            {
                throw new ArgumentNullException("basePath");
            }

            this.name = name;
            this.readOnly = readOnly;

            // We'll assume that use intends the path to be the base path
            // and in certain situations (and when needed) they'll wish to
            // append commands to it.
            this.basePath = basePath;
        }

        /// <summary>
        /// Test this toolchain package for equality on the object data (as opposed to references)
        /// </summary>
        public bool Equals(ToolchainPackage other)
        {
            if (other == null)
            {
                return false;
            }

            // Only the name counts, and case is ignored. "AVR8" and "avr8" with different base
            // paths or ReadOnly flags are equal.
            return string.Equals(this.name, other.name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
