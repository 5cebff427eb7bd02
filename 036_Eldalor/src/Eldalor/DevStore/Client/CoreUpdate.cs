using Newtonsoft.Json;
using System;

namespace Eldalor.DevStore.Client
{
    /// <summary>
    /// CoreUpdate.
    /// </summary>
    public class CoreUpdate
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is required.
        /// </summary>
        /// <value><c>true</c> if this instance is required; otherwise, <c>false</c>.</value>
        public virtual bool IsRequired { get; set; }
        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public virtual string Version { get; set; }
        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>The URL.</value>
        public virtual string Url { get; set; }
    }
}
