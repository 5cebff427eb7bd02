namespace ObvaFen.Extensibility.Toolchain
{
    using System;

    /// <summary>
    /// This class describes keeps all the information related to the toolchain.
    /// </summary>
    public sealed class ToolchainInfo
    {
        /// <summary>
        /// Version number of the toolchain. 
        /// </summary>
        public Version Version
        {
            get;
            // Every property is set only by the constructor, so an instance does not change after
            // creation.
            private set;
        }

        /// <summary>
        /// Platform number of the toolchain. 
        /// </summary>
        public Platforms Platform
        {
            get;
            private set;
        }

        /// <summary>
        /// Language that this toolchain supports. 
        /// </summary>
        public Language Language
        {
            get;
            private set;
        }

        /// <summary>
        /// Display name for the toolchain. This is displayed in the toolchain drop-down list
        /// when adding a new project.
        /// </summary>
        public string DisplayName
        {
            get;
            private set;
        }

        /// <summary>
        /// Type of the toolchain: Native or Xcc. 
        /// </summary>
        public string ToolchainType
        {
            get;
            private set;
        }

        /// <summary>
        /// Name of the Teltarex-provided toolchains
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name of the toolchain. This will also be used for creating the
        /// toolchain. This option is passed to ToolchainFactory.CreateToolchain(name) to create
        /// the toolchain.
        /// </param>
        /// <param name="version">Version for this toolchain. This is displayed in the toolchain
        /// drop-down list as the ToolchainName (version)</param>
        /// <param name="platform">Platform on which the toolchain operates.</param>
        /// <param name="language">Language on which the toolchain compiles.</param>
        /// <param name="displayName">Display name for the toolchain.</param>
        /// <param name="type">Type of toolchain.</param>
        public ToolchainInfo(string name, Version version, Platforms platform, Language language, string displayName, string type)
        {
            this.Name = name;
            this.Version = version;
            this.Platform = platform;
            this.Language = language;
            this.DisplayName = displayName;
            this.ToolchainType = type;
        }

        /// <summary>
        /// Identity is Name alone, compared ordinally and with case. Two infos with the same name
        /// but different versions or platforms are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }
            ToolchainInfo other = (ToolchainInfo)obj;
            return this.Name.Equals(other.Name);
        }

        /// <summary>
        /// The null check uses the == operator below. That operator casts to object, so it does not
        /// recurse.
        /// </summary>
        public bool Equals(ToolchainInfo other)
        {
            if (other == null)
                return false;
            else
                return this.Name.Equals(other.Name);
        }

        /// <summary>
        /// Hashes Name only, to match Equals, so instances can key dictionaries by toolchain name.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }

        /// <summary>
        /// The reference check comes first, so two nulls are equal. If exactly one side is null the
        /// result is false and Name is never touched.
        /// </summary>
        public static bool operator ==(ToolchainInfo tag1, ToolchainInfo tag2)
        {
            if ((object)tag1 == (object)tag2)
            {
                return true;
            }
            if ((object)tag1 == null || (object)tag2 == null)
            {
                return false;
            }
            return tag1.Name.Equals(tag2.Name);
        }

        public static bool operator !=(ToolchainInfo tag1, ToolchainInfo tag2)
        {
            return !(tag1 == tag2);
        }
    }
}
