/*
 * Holds one installed part pack's header data along with three values derived from its install
 * folder: the device names it supports, its parsed resource data and its property file. Setting
 * PartPackInstalledPath to a non-null value reads studio-version.xml, resources.xml and
 * partpack.properties from that folder at once, so constructing an instance with a path touches
 * the disk. The parameterless constructor leaves the path null, so it reads no files and leaves
 * the resource data and property file null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ObvaFen.Library;
using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Utils;
using Microsoft.VisualStudio.ExtensionManager;

namespace Teltarex.AvrStudioInfoService.DeviceSupportService
{
    public sealed class PartPackExtension : IPartPackExtension
    {
        private string _ppinstalledpath;
        public string PartPackName { get; private set; }

        public string PartPackId { get; private set; }

        public string PartPackAuthor { get; private set; }

        public bool PartPackAllUser { get; private set; }

        public Version PartPackVersion { get; private set; }

        public string PartPackInstalledPath
        {
            get
            {
                return _ppinstalledpath;
            }
            private set
            {
                // The three derived values are filled in only here; a null path leaves them as
                // they were.
                _ppinstalledpath = value;
                if (_ppinstalledpath != null)
                {
                    DeviceList = FindSupportedDevice(_ppinstalledpath);
                    PPResourceInfo = ParseResourceFile(_ppinstalledpath);
                    PPackProperties = Create_PPackProperties(_ppinstalledpath);
                }
            }
        }

        public bool PartPackInstalledByMsi { get; private set; }

        public IList<string> DeviceList { get; private set; }

        public Devices PPResourceInfo { get; private set; }

        public PropertyFile PPackProperties { get; private set; }

        private PropertyFile Create_PPackProperties(string basepath)
        {
            // No existence check is made here; the path is passed to PropertyFile whether or not
            // the file is present.
            basepath = Path.Combine(basepath, "partpack.properties");
            return new PropertyFile(basepath);
        }

        private Devices ParseResourceFile(string basepath)
        {
            basepath = Path.Combine(basepath, "resources.xml");
            // A pack without resources.xml gets null resource data.
            if (File.Exists(basepath))
            {
                XmlReader xmlReader = XmlReader.Create(basepath);
                XmlSerializer serializer = new XmlSerializer(typeof(Devices));
                Devices resourceData = (Devices)serializer.Deserialize(xmlReader);
                return resourceData;
            }
            return null;
        }

        /// <summary>
        /// Collects the name attribute of every start element named Device, at any depth. The
        /// SupportedDevices case does nothing, so Device elements outside it are collected too. A
        /// missing file raises FileNotFoundException, which is caught and yields an empty list.
        /// </summary>
        private List<string> FindSupportedDevice(string path)
        {
            List<string> deviceList = new List<string>();
            path = Path.Combine(path, "studio-version.xml");
            try
            {
                using (XmlReader xmlReader = XmlReader.Create(path))
                {
                    while (xmlReader.Read())
                    {
                        if (xmlReader.IsStartElement())
                        {
                            string tagName = xmlReader.Name;
                            switch (tagName)
                            {
                                case "SupportedDevices":
                                    break;
                                case "Device":
                                    // Device elements that have no name attribute are skipped.
                                    string deviceName = xmlReader["name"];
                                    if (deviceName != null)
                                    {
                                        deviceList.Add(deviceName);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
                //Do nothing dont worry
            }
            return deviceList;
        }

        public PartPackExtension()
        {
            this.PartPackName = null;
            this.PartPackId = null;
            this.PartPackAuthor = null;
            this.PartPackAllUser = false;
            // new Version() is 0.0, so in the manager's descending sort such a pack comes last or
            // ties.
            this.PartPackVersion = new Version();
            // Going through the property setter with null skips all the file reads.
            this.PartPackInstalledPath = null;
            this.PartPackInstalledByMsi = false;
            // Set here because the null path above did not fill DeviceList.
            this.DeviceList = new List<string>();
        }

        /// <summary>
        /// Assigning path runs the file reads in the setter. A null path leaves DeviceList null
        /// here, unlike in the parameterless constructor.
        /// </summary>
        public PartPackExtension(string name, string id, string author, Version version, string path, bool alluser, bool installedbymsi)
        {
            this.PartPackName = name;
            this.PartPackId = id;
            this.PartPackAuthor = author;
            this.PartPackAllUser = alluser;
            this.PartPackVersion = version;
            this.PartPackInstalledPath = path;
            this.PartPackInstalledByMsi = installedbymsi;
        }
    }
}
