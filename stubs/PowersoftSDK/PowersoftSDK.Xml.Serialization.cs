// Stand-in for the vendor SDK namespace PowersoftSDK.Xml.Serialization, which can't be had: only the members this project calls.
using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace PowersoftSDK.Xml.Serialization;

public class XmlSerializerCache
{
    private readonly ConcurrentDictionary<Type, XmlSerializer> m_serializers = new();

    public static XmlSerializerCache Default { get; } = new();

    public XmlSerializer GetSerializer(Type type) => m_serializers.GetOrAdd(type, t => new XmlSerializer(t));
}
