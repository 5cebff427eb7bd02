/*
 * XML serialization shapes for a pack's resources.xml: a devices root holds device elements, each
 * with a name attribute and one resources element. That element lists resource entries, each with
 * a type attribute and a relativePartpackPath element. GetResources walks this tree to turn a
 * device name and resource type into a path.
 */
using System;
using System.Xml.Serialization;

namespace Teltarex.AvrStudioInfoService.DeviceSupportService
{
    [XmlRoot("devices")]
    public class Devices
    {
        [XmlElement("device")]
        public Device[] devicelist;    
    }

    public class Device
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("resources")]
        public ResourceGroup ResourceGroup;

    }

    public class ResourceGroup
    {
        [XmlElement("resource")]
        public Resources[] Resources;
    }

    public class Resources
    {
        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlElement("relativePartpackPath")]
        public string RelativePPackPath { get; set; }
    }
}
