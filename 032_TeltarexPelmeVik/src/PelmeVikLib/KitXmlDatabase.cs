using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Teltarex.PelmeVikLib
{
    /// <summary>
    /// The kit database file: a Kits root with Version and UpdateUrl attributes and one KitInfo
    /// element per kit.
    /// </summary>
    public class KitXmlDatabase
    {
        public string Version { get; private set; }

        public string UpdateUrl { get; private set; }

        public ObservableCollection<KitsKitInfo> Load(string filename)
        {
            XElement root = XDocument.Load(filename).Root;
            Version = (string)root.Attribute("Version");
            UpdateUrl = (string)root.Attribute("UpdateUrl");
            var serializer = new XmlSerializer(typeof(KitsKitInfo), new XmlRootAttribute("KitInfo"));
            return new ObservableCollection<KitsKitInfo>(root.Elements("KitInfo").Select(e => (KitsKitInfo)serializer.Deserialize(e.CreateReader())));
        }
    }
}
