using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ObvaFen.Services.Device;

namespace Teltarex.VsIde.AvrStudio.Services.DeviceService
{
    /// <summary>
    /// Groups of name/value properties. PropertyGroups allows groups to nest within groups.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class PropertyGroup : IPropertyGroup
    {
        /// <summary>
        /// Name of the PropertyGroup
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// List of Properties in the PropertyGroup
        /// </summary>
        public IList<IProperty> Properties { get; internal set; }

        /// <summary>
        /// Nested groups, which may be null.
        /// </summary>
        public IList<IPropertyGroup> PropertyGroups { get; internal set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
