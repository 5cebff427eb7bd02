using System;

namespace System.Net.Http
{
    /// <summary>
    /// Resource name convention.
    /// </summary>
    internal interface IEntityResourceNameConvention
    {
        /// <summary>
        /// Gets the resource name for the entity type.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        string GetResourceName(Type entityType);
    }

    /// <summary>
    /// Format for resource names.
    /// </summary>
    internal enum PluralizerResourceFormat
    {
        /// <summary>
        /// Casing applied to the pluralized resource name.
        /// </summary>
        PascalCase,
        CamelCase,
        LowerCase
    }
}
