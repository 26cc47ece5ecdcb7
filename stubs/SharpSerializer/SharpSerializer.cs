// Stand-in for Polenter's SharpSerializer library, which no registry serves: written from the calls in
// this repository. Writes an object graph as the XML the settings migrations read, e.g.
// <Dictionary name="Root" type="..."><Items><Item><Simple value="key"/><Complex type="T, Asm">
// <Properties><Simple name="P" value="1"/></Properties></Complex></Item></Items></Dictionary>,
// and reads it back. An object met again is written as <Reference name=".." id="N"/>, its first
// element carrying id="N". The type attribute is written where the value's type differs from the
// declared one. A Type is a simple value: its type name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Polenter.Serialization
{
    /// <summary>
    /// Only the three type-name switches and the encoding can be set in this stub;
    /// SharpSerializer's XML settings also carry a culture and advanced settings, such as the root
    /// element's name, which this stub fixes as "Root".
    /// </summary>
    public class SharpSerializerXmlSettings
    {
        public bool IncludeAssemblyVersionInTypeName { get; set; } = true;
        public bool IncludeCultureInTypeName { get; set; } = true;
        public bool IncludePublicKeyTokenInTypeName { get; set; } = true;
        public Encoding Encoding { get; set; } = Encoding.UTF8;
    }

    /// <summary>Serializes public read-write properties, arrays, lists, dictionaries, enums, primitives and nulls.</summary>
    public class SharpSerializer
    {
        private readonly SharpSerializerXmlSettings settings;

        public SharpSerializer(SharpSerializerXmlSettings settings)
        {
            this.settings = settings;
        }

        public void Serialize(object data, Stream stream)
        {
            XElement root = new GraphWriter(settings).Write(data, typeof(object), "Root");
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = settings.Encoding, Indent = true, CloseOutput = false }))
                new XDocument(root).Save(writer);
        }

        public object Deserialize(Stream stream)
        {
            return new GraphReader().Read(XDocument.Load(stream).Root, typeof(object));
        }
    }

    internal static class Graph
    {
        public static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public static string Kind(Type type)
        {
            if (IsSimple(type)) return "Simple";
            // Every array is written here as SingleArray, with its items flattened into one list,
            // unlike SharpSerializer, which writes arrays of more than one dimension as
            // MultiArray.
            if (type.IsArray) return "SingleArray";
            if (typeof(IDictionary).IsAssignableFrom(type)) return "Dictionary";
            return ItemType(type) != null ? "Collection" : "Complex";
        }

        public static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || typeof(Type).IsAssignableFrom(type);
        }

        /// <summary>Item type of a list or ICollection&lt;T&gt;; null for other types.</summary>
        public static Type ItemType(Type type)
        {
            Type generic = GenericInterface(type, typeof(ICollection<>));
            return generic != null ? generic.GetGenericArguments()[0] : typeof(IList).IsAssignableFrom(type) ? typeof(object) : null;
        }

        public static Type[] KeyValueTypes(Type type)
        {
            Type generic = GenericInterface(type, typeof(IDictionary<,>));
            return generic != null ? generic.GetGenericArguments() : new[] { typeof(object), typeof(object) };
        }

        private static Type GenericInterface(Type type, Type definition)
        {
            return type.GetInterfaces().Append(type).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == definition);
        }

        /// <summary>Public read-write properties, the most derived one where a name is hidden; of
        /// collections only those their own classes declare (not List's Capacity and the like).</summary>
        public static IEnumerable<PropertyInfo> Properties(Type type, bool collection)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
                    && !(collection && (p.DeclaringType.Namespace ?? "").StartsWith("System")))
                .GroupBy(p => p.Name)
                .Select(g => g.Aggregate((a, b) => a.DeclaringType.IsSubclassOf(b.DeclaringType) ? a : b));
        }

        public static string Format(object value)
        {
            switch (value)
            {
                case DateTime d: return d.ToString("o", Invariant);
                case DateTimeOffset d: return d.ToString("o", Invariant);
                case TimeSpan t: return t.ToString("c", Invariant);
                case double d: return d.ToString("R", Invariant);
                case float f: return f.ToString("R", Invariant);
                case IFormattable f: return f.ToString(null, Invariant);
                default: return value.ToString();
            }
        }

        public static object Parse(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(DateTime)) return DateTime.Parse(text, Invariant, DateTimeStyles.RoundtripKind);
            if (type == typeof(DateTimeOffset)) return DateTimeOffset.Parse(text, Invariant);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(text, Invariant);
            if (type == typeof(Guid)) return Guid.Parse(text);
            if (typeof(Type).IsAssignableFrom(type)) return GraphReader.ResolveType(text);
            return Convert.ChangeType(text, type, Invariant);
        }
    }

    internal class GraphWriter
    {
        private readonly SharpSerializerXmlSettings settings;
        private readonly Dictionary<object, XElement> written = new Dictionary<object, XElement>(ReferenceEqualityComparer.Instance);
        private int lastId;

        public GraphWriter(SharpSerializerXmlSettings settings)
        {
            this.settings = settings;
        }

        public XElement Write(object value, Type declared, string name)
        {
            var nameAttribute = name == null ? null : new XAttribute("name", name);
            if (value == null)
                return new XElement("Null", nameAttribute);
            if (written.TryGetValue(value, out XElement first))
                return new XElement("Reference", nameAttribute, new XAttribute("id", (string)first.Attribute("id") ?? AddId(first)));

            Type type = value.GetType();
            string kind = Graph.Kind(type);
            bool declaredType = type == (Nullable.GetUnderlyingType(declared) ?? declared);
            var element = new XElement(kind, nameAttribute, declaredType || (value is Type && typeof(Type).IsAssignableFrom(declared)) ? null : new XAttribute("type", TypeName(type)));
            if (kind == "Simple")
            {
                element.Add(new XAttribute("value", value is Type typeValue ? TypeName(typeValue) : Graph.Format(value)));
                return element;
            }
            written.Add(value, element);
            element.Add(Properties(value, type, kind != "Complex"));
            if (value is IDictionary dictionary)
            {
                Type[] kv = Graph.KeyValueTypes(type);
                var items = new XElement("Items");
                for (IDictionaryEnumerator e = dictionary.GetEnumerator(); e.MoveNext();)
                    items.Add(new XElement("Item", Write(e.Key, kv[0], null), Write(e.Value, kv[1], null)));
                element.Add(items);
            }
            else if (kind != "Complex")
            {
                Type itemType = type.IsArray ? type.GetElementType() : Graph.ItemType(type);
                element.Add(new XElement("Items", ((IEnumerable)value).Cast<object>().Select(item => Write(item, itemType, null)).ToList()));
            }
            return element;
        }

        private XElement Properties(object value, Type type, bool collection)
        {
            var properties = Graph.Properties(type, collection).Select(p => Write(p.GetValue(value), p.PropertyType, p.Name)).ToList();
            return properties.Count == 0 ? null : new XElement("Properties", properties);
        }

        // The id goes right after the name, where the migrations look for it.
        private string AddId(XElement first)
        {
            string id = (++lastId).ToString(Graph.Invariant);
            var attributes = first.Attributes().Select(a => new XAttribute(a)).ToList();
            attributes.Insert(first.Attribute("name") == null ? 0 : 1, new XAttribute("id", id));
            first.ReplaceAttributes(attributes);
            return id;
        }

        private string TypeName(Type type)
        {
            return FullName(type) + ", " + AssemblyPart(type.Assembly.GetName());
        }

        private string FullName(Type type)
        {
            if (type.IsArray)
                return FullName(type.GetElementType()) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
                return type.GetGenericTypeDefinition().FullName + "[" + string.Join(",", type.GetGenericArguments().Select(a => "[" + TypeName(a) + "]")) + "]";
            return type.FullName;
        }

        private string AssemblyPart(AssemblyName assembly)
        {
            string result = assembly.Name;
            if (settings.IncludeAssemblyVersionInTypeName)
                result += ", Version=" + assembly.Version;
            if (settings.IncludeCultureInTypeName)
                result += ", Culture=" + (string.IsNullOrEmpty(assembly.CultureName) ? "neutral" : assembly.CultureName);
            if (settings.IncludePublicKeyTokenInTypeName)
            {
                byte[] token = assembly.GetPublicKeyToken();
                result += ", PublicKeyToken=" + (token == null || token.Length == 0 ? "null" : Convert.ToHexString(token).ToLowerInvariant());
            }
            return result;
        }
    }

    internal class GraphReader
    {
        private readonly Dictionary<string, object> byId = new Dictionary<string, object>();

        public object Read(XElement element, Type declared)
        {
            string kind = element.Name.LocalName;
            if (kind == "Null")
                return null;
            if (kind == "Reference")
                return byId[(string)element.Attribute("id")];
            string typeName = (string)element.Attribute("type");
            Type type = typeName == null ? declared : ResolveType(typeName);
            if (kind == "Simple")
                return Graph.Parse((string)element.Attribute("value"), type);

            List<XElement> items = element.Element("Items")?.Elements().ToList() ?? new List<XElement>();
            object result = kind == "SingleArray" ? Array.CreateInstance(type.GetElementType(), items.Count) : Activator.CreateInstance(type, true);
            string id = (string)element.Attribute("id");
            if (id != null)
                byId[id] = result;

            var properties = Graph.Properties(type, kind != "Complex").ToDictionary(p => p.Name);
            foreach (XElement property in element.Element("Properties")?.Elements() ?? Enumerable.Empty<XElement>())
            {
                // A property the class no longer has is skipped.
                if (properties.TryGetValue((string)property.Attribute("name") ?? "", out PropertyInfo info))
                    info.SetValue(result, Read(property, info.PropertyType));
            }

            if (result is Array array)
            {
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(Read(items[i], type.GetElementType()), i);
            }
            else if (result is IDictionary dictionary)
            {
                Type[] kv = Graph.KeyValueTypes(type);
                foreach (XElement item in items)
                {
                    var pair = item.Elements().ToList();
                    dictionary[Read(pair[0], kv[0])] = Read(pair[1], kv[1]);
                }
            }
            else if (kind == "Collection")
            {
                Type itemType = Graph.ItemType(type);
                foreach (XElement item in items)
                {
                    object value = Read(item, itemType);
                    if (result is IList list)
                        list.Add(value);
                    else
                        typeof(ICollection<>).MakeGenericType(itemType).GetMethod("Add").Invoke(result, new[] { value });
                }
            }
            return result;
        }

        // Type names carry no version, so an assembly already loaded is taken by its simple name.
        internal static Type ResolveType(string name)
        {
            return Type.GetType(name,
                assemblyName => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName.Name) ?? Assembly.Load(assemblyName),
                null, true);
        }
    }
}
