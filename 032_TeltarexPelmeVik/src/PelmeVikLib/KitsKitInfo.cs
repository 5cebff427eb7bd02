namespace Teltarex.PelmeVikLib
{
    /// <summary>
    /// One kit of the kit database.
    /// </summary>
    public class KitsKitInfo
    {
        public string KitId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImageSerialized { get; set; }
        public string ImageUrl { get; set; }
        public KitsKitInfoStart Start { get; set; }
        public KitsKitInfoKitSpecificUserPage KitSpecificUserPage { get; set; }
    }

    /// <summary>
    /// Which start links the kit page offers.
    /// </summary>
    public class KitsKitInfoStart
    {
        [System.Xml.Serialization.XmlAttribute]
        public bool enabled { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public bool linktoexamples { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public bool linktonewboardproject { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public bool linktonewdeviceproject { get; set; }
    }

    /// <summary>
    /// The layout of the kit's user page: a register at an offset and its parameter.
    /// </summary>
    public class KitsKitInfoKitSpecificUserPage
    {
        public KitsKitInfoKitSpecificUserPageReg reg { get; set; }
    }

    public class KitsKitInfoKitSpecificUserPageReg
    {
        [System.Xml.Serialization.XmlAttribute]
        public string name { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string offset { get; set; }
        public KitsKitInfoKitSpecificUserPageRegParameters parameters { get; set; }
    }

    public class KitsKitInfoKitSpecificUserPageRegParameters
    {
        public KitsKitInfoKitSpecificUserPageRegParametersParam param { get; set; }
    }

    /// <summary>
    /// Offset and size are in bits, written in decimal or with a 0x prefix.
    /// </summary>
    public class KitsKitInfoKitSpecificUserPageRegParametersParam
    {
        [System.Xml.Serialization.XmlAttribute]
        public string type { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string name { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string description { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string offset { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string size { get; set; }
    }
}
