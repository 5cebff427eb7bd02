/*
 * Defines the ways a tool can be reached: over USB, a serial port, IP, or a generic link that
 * carries no data. Each type reports a fixed ToolConnectionLinkType value and otherwise returns
 * the link and type strings it was built with. The USB type also holds a vendor ID, a list of
 * product IDs and a list of device-name and serial-number-mask pairs. Callers read these values
 * through the IToolConnection members and the USB-specific accessors; none of the types does any
 * I/O.
 */
namespace ObvaFen.Library.Tool
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ObvaFen.Services.Tool;

    /// <summary>
    /// Link and type strings are fixed at construction; only VendorId, ProductId and, from this
    /// assembly, Description can change afterwards.
    /// </summary>
    public class UsbToolConnection : IToolConnection
    {
        /// <summary>
        /// The setter is internal, so code in this assembly can replace the description after
        /// construction.
        /// </summary>
        public string Description { get; internal set; }

        public ToolConnectionLinkType GetToolConnectionLinkType()
        {
            return ToolConnectionLinkType.LINK_USB;
        }

        public string GetToolConnectionLinkTypeAsString()
        {
            return m_link;
        }

        public string GetToolConnectionTypeAsString()
        {
            return m_type;
        }

        /// <summary>
        /// Both start empty, so a value only comes from a constructor argument.
        /// </summary>
        private string m_link = string.Empty;
        private string m_type = string.Empty;
        /// <summary>
        /// Null after the first two constructors; GetDeviceProducts turns that into an empty list.
        /// </summary>
        private IEnumerable<NameSerialNumberMap> m_name_serial_map;
        /// <summary>
        /// Starts as an empty list, so the first constructor leaves no product IDs and ProductId
        /// still returns a list.
        /// </summary>
        private List<string> m_ProductId = new List<string>();

        /// <summary>
        /// Leaves VendorId null, no product IDs and no device-product pairs.
        /// </summary>
        public UsbToolConnection(string link, string type, string description)
        {
            m_link = link;
            m_type = type;
            Description = description;
        }

        public UsbToolConnection(string link, string type, string vendorId, string productId, string description)
        {
            m_link = link;
            m_type = type;
            VendorId = vendorId;
            m_ProductId.Add(productId);
            Description = description;
        }

        /// <summary>
        /// Product IDs are copied with ToList, but deviceProducts is kept as the caller's own
        /// collection, so later changes to it show through GetDeviceProducts.
        /// </summary>
        public UsbToolConnection(string link, string type, string vendorId, IEnumerable<string> productId, IEnumerable<NameSerialNumberMap> deviceProducts, string description)
        {
            m_link = link;
            m_type = type;
            VendorId = vendorId;
            m_ProductId = productId.ToList();
            m_name_serial_map = deviceProducts;
            Description = description;
        }

        public UsbToolConnection(string link, string type, string vendorId, IEnumerable<string> productId, NameSerialNumberMap deviceProduct, string description)
        {
            m_link = link;
            m_type = type;
            VendorId = vendorId;
            m_ProductId = productId.ToList();
            m_name_serial_map = new List<NameSerialNumberMap>();
            ((List<NameSerialNumberMap>)m_name_serial_map).Add(deviceProduct);
            Description = description;
        }

        public string VendorId { get; set; }

        public IEnumerable<string> ProductId
        {
            get
            {
                return m_ProductId;
            }
            set
            {
                // The setter stores a new list built from the given sequence, not the sequence
                // itself.
                m_ProductId = value.ToList();
            }
        }

        /// <summary>
        /// Returns a new empty list when no pairs were given, so callers can enumerate without a
        /// null check.
        /// </summary>
        public IEnumerable<NameSerialNumberMap> GetDeviceProducts()
        {
            if (m_name_serial_map != null)
            {
                return m_name_serial_map;
            }

            IEnumerable<NameSerialNumberMap> l = new List<NameSerialNumberMap>();
            return l;
        }
    }

    /// <summary>
    /// Pairs a device product name with a serial number mask; the one-argument constructor uses the
    /// pattern .*, which as a regular expression matches any text.
    /// </summary>
    public struct NameSerialNumberMap
    {
        private string _serialNumberMask;
        private string _deviceProductName;

        public string SerialNumberMask
        {
            get
            {
                return _serialNumberMask;
            }

            set
            {
                _serialNumberMask = value;
            }
        }

        public string DeviceProductName
        {
            get
            {
                return _deviceProductName;
            }

            set
            {
                _deviceProductName = value;
            }
        }

        public NameSerialNumberMap(string name)
        {
            _deviceProductName = name;
            _serialNumberMask = @".*";
        }

        public NameSerialNumberMap(string name, string mask)
        {
            _deviceProductName = name;
            _serialNumberMask = mask;
        }

        /// <summary>
        /// ValueType.Equals compares the two string fields, so two maps with the same name and mask
        /// count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Both operators go through Equals, so == and != compare name and mask by value.
        /// </summary>
        public static bool operator ==(NameSerialNumberMap obj1, NameSerialNumberMap obj2)
        {
            return obj1.Equals(obj2);
        }

        public static bool operator !=(NameSerialNumberMap obj1, NameSerialNumberMap obj2)
        {
            return !(obj1.Equals(obj2));
        }
    }

    /// <summary>
    /// Same shape as the USB type, reporting LINK_PORT; Description can only be set by the
    /// constructor.
    /// </summary>
    public class SerialToolConnection : IToolConnection
    {
        private string m_type = string.Empty;
        private string m_link = string.Empty;

        public string Description { get; private set; }

        public ToolConnectionLinkType GetToolConnectionLinkType()
        {
            return ToolConnectionLinkType.LINK_PORT;
        }

        public SerialToolConnection(string link, string type, string description)
        {
            m_link = link;
            m_type = type;
            Description = description;
        }

        public string GetToolConnectionTypeAsString()
        {
            return m_type;
        }

        public string GetToolConnectionLinkTypeAsString()
        {
            return m_link;
        }
    }

    /// <summary>
    /// Same shape again, reporting LINK_IP.
    /// </summary>
    public class IPToolConnection : IToolConnection
    {
        private string m_type = string.Empty;
        private string m_link = string.Empty;

        public string Description { get; private set; }

        public ToolConnectionLinkType GetToolConnectionLinkType()
        {
            return ToolConnectionLinkType.LINK_IP;
        }

        public string GetToolConnectionTypeAsString()
        {
            return m_type;
        }

        public string GetToolConnectionLinkTypeAsString()
        {
            return m_link;
        }

        public IPToolConnection(string link, string type, string description)
        {
            m_link = link;
            m_type = type;
            Description = description;
        }
    }

    /// <summary>
    /// Holds no state; every member returns a constant, whatever instance is used.
    /// </summary>
    public class GenericToolConnection : IToolConnection
    {
        public string Description
        {
            get
            {
                return "GenericToolConnection";
            }
        }

        public ToolConnectionLinkType GetToolConnectionLinkType()
        {
            return ToolConnectionLinkType.LINK_OTHER;
        }

        public string GetToolConnectionLinkTypeAsString()
        {
            return "other";
        }

        public string GetToolConnectionTypeAsString()
        {
            return "com.teltarex.avrdb.connection.generic";
        }
    }
}
