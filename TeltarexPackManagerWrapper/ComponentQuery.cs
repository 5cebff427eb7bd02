// Component queries and pack version contexts of the pack reader.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TeltarexPackManagerWrapper
{
    /// <summary>
    /// The attributes a query binds. The service-level names share the values of the pack names.
    /// </summary>
    public enum QueryAttribute
    {
        /// <summary>
        /// Holds the attribute bindings of a component query and the fixed pack versions of a
        /// resolution, both compared by content. The later enum names reuse the values of earlier
        /// ones, so Bind with DeviceName, DeviceAttr or eDevice writes one and the same entry.
        /// ComponentQuery keeps its bindings sorted by enum value, which makes its text, equality
        /// and hash independent of the order of Bind calls. PackContextList keeps its pairs in
        /// insertion order, and its equality depends on that order.
        /// </summary>
        eCVendor,
        eCClass,
        eCGroup,
        eCSub,
        eCVariant,
        eCVersion,
        eCApiVersion,
        eCBundle,
        eCType,
        eDevice,
        eAtBinaryType,
        ePackName,
        ePackVersion,
        eDFamily,
        eDSubFamily,
        eCondition,
        ProviderName,
        SoftwareModel,
        MemoriesAttr,
        FlashAttr,
        FlashStartAttr,
        FlashSizeAttr,
        RamAttr,
        RamStartAttr,
        RamSizeAttr,
        EepromAttr,
        EepromStartAttr,
        EepromSizeAttr,
        /// <summary>
        /// Each alias is the same value, not a separate key; when converted to text, as in
        /// GetQueryAtttributes, the value shows a single enum name for all its aliases.
        /// </summary>
        ComponentClassAttr = eCClass,
        ComponentGroupAttr = eCGroup,
        ComponentSubGroupAttr = eCSub,
        ComponentNameAttr = eCVariant,
        ComponentLocalAttr = eCBundle,
        ComponentVersionAttr = eCVersion,
        PackNameAttr = ePackName,
        PackVersionAttr = ePackVersion,
        FamilyAttr = eDFamily,
        SubFamilyAttr = eDSubFamily,
        DeviceAttr = eDevice,
        DeviceName = eDevice,
        VendorAttr = eCVendor,
        ComponentConditionAttr = eCondition,
        ToolChain = eCType,
        OutputType = eAtBinaryType
    }

    /// <summary>
    /// Attribute values that a component must match; an attribute bound to null or "" is left unbound.
    /// </summary>
    public class ComponentQuery
    {
        private readonly SortedDictionary<QueryAttribute, string> _attributes = new SortedDictionary<QueryAttribute, string>();

        public void Bind(QueryAttribute attribute, string value)
        {
            // Binding null or "" after a value removes it, and Get then returns null, which the
            // resolver's matching treats as matching anything.
            if (string.IsNullOrEmpty(value))
            {
                _attributes.Remove(attribute);
                return;
            }
            _attributes[attribute] = value;
        }

        public string Get(QueryAttribute attribute)
        {
            string value;
            return _attributes.TryGetValue(attribute, out value) ? value : null;
        }

        public IEnumerable<string> GetQueryAtttributes()
        {
            // Gives "name=value" strings in ascending enum order, e.g. eCApiVersion bound alone to
            // "1.0" gives ["eCApiVersion=1.0"]; the list returned is a copy.
            return _attributes.Select(a => a.Key + "=" + a.Value).ToList();
        }

        public override bool Equals(object obj)
        {
            var other = obj as ComponentQuery;
            // Compares the strings exactly, so queries binding "Device" and "device" are unequal,
            // although the resolver matches both alike.
            return other != null && GetQueryAtttributes().SequenceEqual(other.GetQueryAtttributes());
        }

        public override int GetHashCode()
        {
            // Built from the same strings as Equals, so equal queries hash alike.
            return string.Join(";", GetQueryAtttributes()).GetHashCode();
        }
    }

    /// <summary>
    /// Pack versions that resolution keeps to: a named pack is read at its given version only.
    /// </summary>
    public class PackContextList
    {
        private readonly List<KeyValuePair<string, string>> _contexts = new List<KeyValuePair<string, string>>();

        public void addFixedContext(string packName, string packVersion)
        {
            // Adds without looking for the name, so a pack can have several entries, of which
            // GetFixedVersion takes the first.
            _contexts.Add(new KeyValuePair<string, string>(packName, packVersion));
        }

        public List<KeyValuePair<string, string>> getContextList()
        {
            // Returns the list itself, so changes by the caller change this context and its
            // equality.
            return _contexts;
        }

        internal string GetFixedVersion(string packName)
        {
            var context = _contexts.FirstOrDefault(c => string.Equals(c.Key, packName, StringComparison.OrdinalIgnoreCase));
            // Names match ignoring case; with no entry the default pair has a null Value, so null
            // means no fixed version.
            return context.Value;
        }

        public override bool Equals(object obj)
        {
            var other = obj as PackContextList;
            // Pairs compare in order and exactly, so the same pairs added in another order, or
            // with names differing in case, make unequal lists.
            return other != null && _contexts.SequenceEqual(other._contexts);
        }

        public override int GetHashCode()
        {
            return string.Join(";", _contexts.Select(c => c.Key + "=" + c.Value)).GetHashCode();
        }
    }
}
