/*
 * Wraps a known tool as a read-only object for a property grid: location (Host, Port) and tool
 * identity (Type, Provider, SerialNumber), grouped by Category attributes. It implements
 * ICustomTypeDescriptor so the grid gets its class and component names from resources and the
 * tool's name. Most descriptor members pass through to the standard reflection-based
 * TypeDescriptor lookups. The attribute-taking GetProperties hides the serial number when it is
 * empty.
 */
using System;
using System.ComponentModel;

namespace Teltarex.VsIde.AvrStudio.Debugging.TargetView
{
    public class TargetPropertyItem : ICustomTypeDescriptor
    {
        private readonly Services.TargetService.IKnownTool m_tool;

        public TargetPropertyItem(Services.TargetService.IKnownTool target)
        {
            m_tool = target;
        }

        [Description("Host of connected tool or simulator")]
        [Category("Location")]
        public string Host { get { return m_tool.Host; } }

        [Description("Port of connected tool or simulator")]
        [Category("Location")]
        public string Port { get { return m_tool.Port; } }

        [Description("Tool or simulator type")]
        [Category("Tool")]
        public string Type { get { return (m_tool.ToolInfo != null) ? m_tool.ToolInfo.Name : Resources.Unknown; } }

        [Description("Tool provider")]
        [Category("Tool")]
        public string Provider { get { return (m_tool.ToolInfo != null) ? m_tool.ToolInfo.ProviderName : Resources.Unknown; } }

        [Description("Serial number for connected tool")]
        [Category("Tool")]
        public string SerialNumber { get { return m_tool.ToolSerialNumber; } }

        public string GetClassName() { return Resources.TargetProperties; }

        public string GetComponentName() { return m_tool.Name; }

        /// <summary>
        /// Passing true for noCustomTypeDesc makes TypeDescriptor use plain reflection rather than
        /// calling back into this ICustomTypeDescriptor, which would otherwise recurse without end.
        /// </summary>
        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }

        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }

        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }

        public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, typeof(TargetPropertyItem), true);
        }

        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }

        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, true); }

        public PropertyDescriptorCollection GetProperties() { return TypeDescriptor.GetProperties(this, true); }

        /// <summary>
        /// Drops SerialNumber when it is null or empty and keeps every other property in order; for
        /// example, five reflected properties with an empty serial number give a collection of
        /// four.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection collection = TypeDescriptor.GetProperties(this, true);

            PropertyDescriptor[] props = new PropertyDescriptor[collection.Count];

            int cntr = 0;
            foreach (PropertyDescriptor pd in collection)
            {
                if (!((pd.Name == "SerialNumber") && string.IsNullOrEmpty(SerialNumber)))
                    props[cntr++] = pd;
            }
            // The working array was sized for every property, so the first cntr entries are copied
            // into an exact-length array and no null slots reach the collection.
            PropertyDescriptor[] ReturnProps = new PropertyDescriptor[cntr];
            for (int iter = 0; iter < cntr; ++iter)
                ReturnProps[iter] = props[iter];

            return new PropertyDescriptorCollection(ReturnProps);
        }

        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }
    }
}
