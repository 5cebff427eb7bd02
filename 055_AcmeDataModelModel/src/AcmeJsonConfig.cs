using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Acme.DataModel.Model
{
    /// <summary>
    /// JSON keys map through the DataMember names, so renaming a C# property leaves the wire format
    /// unchanged. Keys missing from the input leave the property null.
    /// </summary>
    [DataContract]
    public class AcmeJsonConfig
    {
        [DataMember(Name = "functionalities")]
        public List<Functionality> Functionalities { get; set; }

        [DataMember(Name = "boardIdentifier")]
        public string BoardIdentifier { get; set; }

        [DataMember(Name = "deviceIdentifier")]
        public string DeviceIdentifier { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }
    }

    /// <summary>
    /// One entry of the functionalities array. Only the three named keys are read.
    /// </summary>
    [DataContract]
    public class Functionality
    {
        /// <summary>
        /// Gets the user friendly label for drawing in the functionality page.
        /// </summary>
        [DataMember(Name = "userLabel")]
        public string UserLabel { get; set; }

        /// <summary>
        /// Gets the functionality name
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets the project type Project type of generated code eg: C Asf Project, GCC ... etc
        /// </summary>
        [DataMember(Name = "type")]
        public string ProjectType { get; set; }
    }
}
