/*
 * A typed wrapper over XmlSerializer that is fixed to the root type TRoot. Each constructor
 * forwards its options to the matching base constructor, with typeof(TRoot) added in front. Each
 * Deserialize overload casts the base result to TRoot. These overloads hide the base methods with
 * new rather than override them, so a call through a plain XmlSerializer reference returns object
 * and skips the cast. They are virtual so a subclass can replace them.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

internal class XmlSerializer<TRoot> : XmlSerializer
{
    /// <summary>
    /// Every constructor passes typeof(TRoot) first, so the serializer is built for TRoot plus any
    /// extraTypes supplied.
    /// </summary>
    public XmlSerializer() : base(typeof(TRoot)) { }
    public XmlSerializer(Type[] extraTypes) : base(typeof(TRoot), extraTypes) { }
    public XmlSerializer(String defaultNamespace) : base(typeof(TRoot), defaultNamespace) { }
    public XmlSerializer(XmlAttributeOverrides overrides) : base(typeof(TRoot), overrides) { }
    public XmlSerializer(XmlRootAttribute root) : base(typeof(TRoot), root) { }
    public XmlSerializer(XmlAttributeOverrides overrides, Type[] extraTypes, XmlRootAttribute root, String defaultNamespace) : base(typeof(TRoot), overrides, extraTypes, root, defaultNamespace) { }
    public XmlSerializer(XmlAttributeOverrides overrides, Type[] extraTypes, XmlRootAttribute root, String defaultNamespace, String location) : base(typeof(TRoot), overrides, extraTypes, root, defaultNamespace, location) { }

    /// <summary>
    /// The base method returns object, and this cast hands callers a TRoot directly.
    /// </summary>
    public new virtual TRoot Deserialize(Stream stream) { return (TRoot)base.Deserialize(stream); }
    public new virtual TRoot Deserialize(TextReader textReader) { return (TRoot)base.Deserialize(textReader); }
    public new virtual TRoot Deserialize(XmlReader xmlReader) { return (TRoot)base.Deserialize(xmlReader); }
    public new virtual TRoot Deserialize(XmlReader xmlReader, string encodingStyle) { return (TRoot)base.Deserialize(xmlReader, encodingStyle); }
    public new virtual TRoot Deserialize(XmlReader xmlReader, XmlDeserializationEvents events) { return (TRoot)base.Deserialize(xmlReader, events); }
    public new virtual TRoot Deserialize(XmlReader xmlReader, string encodingStyle, XmlDeserializationEvents events) { return (TRoot)base.Deserialize(xmlReader, encodingStyle, events); }
}
