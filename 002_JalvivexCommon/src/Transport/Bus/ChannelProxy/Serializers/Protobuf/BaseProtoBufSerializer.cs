/*
 * Turns registered protobuf message objects into bytes and back, tagging each body with a
 * message-type id. Construction scans assemblies for classes whose ProtoBufMessageAttribute value
 * is a TMessageType, and registers them in two maps, one per lookup direction; it can also write
 * .proto files. Serialize writes the body with the default runtime model and LZMA-compresses it
 * for packable types. It then either puts a two-byte id in front (when a convertor is given) or
 * wraps the body and id in a Container. Deserialize undoes the same framing, so both ends must
 * agree on the convertor and the byte order.
 */
namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    using NLog;

    using ProtoBuf;
    using ProtoBuf.Meta;

    public abstract class BaseProtoBufSerializer<TMessageType> : IProtoBufSerializer
    {
        /// <summary>
        /// Register fills this map and id2Type together: both get an entry or neither does, so
        /// lookups in either direction agree.
        /// </summary>
        private readonly IDictionary<Type, TMessageType> type2Id = new Dictionary<Type, TMessageType>();
        private readonly IDictionary<TMessageType, Type> id2Type = new Dictionary<TMessageType, Type>();
        /// <summary>
        /// Types whose bodies are LZMA-compressed on write and decompressed on read.
        /// </summary>
        private readonly ISet<Type> packableTypes = new HashSet<Type>();
        /// <summary>
        /// Encoders come from a pool whose factory is CreateEncoder.
        /// </summary>
        private readonly ResourcePool<LzmaEncoder> encoders = new ResourcePool<LzmaEncoder>(CreateEncoder);
        private const int EncoderPoolSize = 10;

        /// <summary>
        /// When non-null, selects the compact framing: a two-byte id in front of the body instead
        /// of a Container.
        /// </summary>
        private readonly IMessageTypeConvertor<TMessageType> convertor;
        /// <summary>
        /// Affects only the two-byte id in front of the body; the protobuf body and Container
        /// framing are unchanged.
        /// </summary>
        private readonly bool useBigEndian;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Calling Do forces ProtobufSetup's static constructor to run. That way surrogates and
        /// subtypes are on RuntimeTypeModel.Default before this serializer uses it.
        /// </summary>
        static BaseProtoBufSerializer()
        {
            ProtobufSetup.Do();
        }

        protected BaseProtoBufSerializer(IMessageTypeConvertor<TMessageType> convertor = null, bool scanAll = true, string exportProtoPath = null, Assembly scanAssembly = null, bool useBigEndian = false)
        {
            this.convertor = convertor;
            this.useBigEndian = useBigEndian;
            // With scanAll set, every assembly already loaded in the AppDomain is scanned and
            // scanAssembly is ignored; assemblies loaded later are not seen. With scanAll false
            // and no scanAssembly, nothing is registered here, and types must be added through
            // Register.
            if (scanAll)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    this.ScanAssembly(assembly, exportProtoPath);
                }
            }
            else if (scanAssembly != null)
            {
                this.ScanAssembly(scanAssembly, exportProtoPath);
            }

            // The Container schema is exported even when the convertor framing is in use.
            this.WriteProtoFile(typeof(Container<TMessageType>), exportProtoPath);
        }

        /// <summary>
        /// Returns null once the pool already counts EncoderPoolSize (10) items, otherwise a new
        /// encoder.
        /// </summary>
        private static LzmaEncoder CreateEncoder(ResourcePool<LzmaEncoder> pool)
        {
            if (pool.Count >= EncoderPoolSize)
            {
                return null;
            }

            return new LzmaEncoder();
        }

        private void ScanAssembly(Assembly assembly, string exportProtoPath)
        {
            // Dynamic assemblies are skipped because GetExportedTypes is not supported on them.
            if (assembly.IsDynamic)
            {
                return;
            }

            foreach (var type in assembly.GetExportedTypes().Where(this.IsProtoBufMessage))
            {
                // IsProtoBufMessage has already ensured there is exactly one attribute and that
                // its Type is a TMessageType, so index 0 and the cast are valid.
                var messageAttributes = (ProtoBufMessageAttribute[])type.GetCustomAttributes(typeof(ProtoBufMessageAttribute), false);
                var attribute = messageAttributes[0];
                this.Register(type, (TMessageType)attribute.Type, exportProtoPath);
            }
        }

        private bool IsProtoBufMessage(Type type)
        {
            var typeAttributes = type.GetCustomAttributes(typeof(ProtoBufMessageAttribute), false);
            // The lookup does not inherit, so only classes carrying the attribute directly count.
            // A class whose attribute holds a value of a different id type is passed over by this
            // serializer.
            return typeAttributes.Length == 1 && ((ProtoBufMessageAttribute)typeAttributes[0]).Type is TMessageType;
        }

        /// <summary>
        /// Duplicates are logged and skipped, not thrown: a type that is already registered, or a
        /// new type that reuses a taken id, leaves the first mapping in place. A type without the
        /// attribute throws. A failure to write the .proto file is only logged, after the type is
        /// already registered.
        /// </summary>
        public void Register(Type type, TMessageType id, string exportProtoPath = null)
        {
            if (this.type2Id.ContainsKey(type))
            {
                this.logger.Warn("Type {0} already registered", type);
                return;
            }

            if (this.id2Type.ContainsKey(id))
            {
                this.logger.Warn("Type with id {0} already registered", id);
                return;
            }

            if (!this.IsProtoBufMessage(type))
            {
                throw new NotSupportedException("Message type " + type + " does not have ProtoBufMessage attribute");
            }

            this.type2Id.Add(type, id);
            this.id2Type.Add(id, type);

            // The attribute is looked up without inheritance, so a subclass of a packable type is
            // compressed only if it carries the attribute itself.
            if (type.GetCustomAttributes(typeof(PackableMessageAttribute), false).Length != 0)
            {
                this.packableTypes.Add(type);
            }

            try
            {
                this.WriteProtoFile(type, exportProtoPath);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "Type: {0}", type.Name);
            }
        }

        private void WriteProtoFile(Type type, string exportProtoPath)
        {
            if (exportProtoPath == null)
            {
                return;
            }

            // Finds protobuf-net's parameterless generic Serializer.GetProto by reflection, then
            // closes it over the type to get the schema text.
            var getProtoMethodInfo = typeof(Serializer).GetMethods().Where(x => x.Name == "GetProto" && x.GetParameters().Length == 0).FirstOrDefault();
            if (getProtoMethodInfo == null)
            {
                throw new ArgumentException("No GetProto method!");
            }

            var result = getProtoMethodInfo.MakeGenericMethod(type).Invoke(null, null);
            if (!Directory.Exists(exportProtoPath))
            {
                Directory.CreateDirectory(exportProtoPath);
            }

            // The file name is type.Name plus .proto, without namespace or generic arguments.
            using (var sw = new StreamWriter(Path.Combine(exportProtoPath, type.Name + ".proto")))
            {
                sw.Write(result);
            }
        }

        /// <summary>
        /// The lookup uses the exact runtime type from GetType, so an instance of a subclass of a
        /// registered type is rejected with UnknownMessageTypeException.
        /// </summary>
        public byte[] Serialize(object message)
        {
            var messageType = message.GetType();

            if (!this.type2Id.ContainsKey(messageType))
            {
                throw new UnknownMessageTypeException(messageType);
            }

            var ms = new MemoryStream();

            this.PackAndSerializeBody(message, messageType, ms);

            if (this.convertor != null)
            {
                var body = ms.ToArray();
                // Example on a little-endian host: a 30-byte body with id 7 gives 32 bytes. They
                // start with 07 00 in little-endian mode and with 00 07 in big-endian mode.
                var result = new byte[body.Length + 2];
                var id = this.convertor.Format(this.type2Id[messageType]);
                Buffer.BlockCopy(BitConverter.GetBytes(this.useBigEndian ? SwapBytes(id) : id), 0, result, 0, 2);
                Buffer.BlockCopy(body, 0, result, 2, body.Length);
                return result;
            }

            // Without a convertor, the body and id go into a Container written as a plain protobuf
            // message, with no length prefix.
            var container = new Container<TMessageType> { Body = ms.ToArray(), Type = this.type2Id[messageType] };
            var containerStream = new MemoryStream();
            Serializer.Serialize(containerStream, container);

            return containerStream.ToArray();
        }

        /// <summary>
        /// Swaps the two bytes of a 16-bit value; for example, 0x0107 becomes 0x0701. Applying it
        /// twice restores the value.
        /// </summary>
        private static short SwapBytes(short value)
        {
            var b1 = value & 255;
            var b2 = (value >> 8) & 255;

            return (short)((b1 << 8) | b2);
        }

        /// <summary>
        /// A packable type's body is first written to a scratch stream and rewound, then a pooled
        /// encoder compresses it into the output; the pool handle is disposed when done. Other
        /// types are written straight into the output.
        /// </summary>
        private void PackAndSerializeBody(object message, Type messageType, Stream ms)
        {
            if (this.packableTypes.Contains(messageType))
            {
                using (var msNotCompressed = new MemoryStream())
                {
                    this.SerializeBody(message, msNotCompressed);
                    msNotCompressed.Seek(0, SeekOrigin.Begin);

                    using (var encoder = this.encoders.GetItem())
                    {
                        encoder.Resource.Compress(msNotCompressed, ms);
                    }
                }
            }
            else
            {
                this.SerializeBody(message, ms);
            }
        }

        /// <summary>
        /// Mirror of PackAndSerializeBody. Whether to decompress depends only on the registered
        /// type, so writer and reader must agree on which types are packable.
        /// </summary>
        private object UnpackAndDeserializeBody(Type type, MemoryStream bodyStream)
        {
            if (this.packableTypes.Contains(type))
            {
                using (var msNotCompressed = new MemoryStream())
                {
                    LzmaDecompressor.Decompress(bodyStream, msNotCompressed);
                    msNotCompressed.Seek(0, SeekOrigin.Begin);
                    return this.DeserializeBody(msNotCompressed, type);
                }
            }
            else
            {
                return this.DeserializeBody(bodyStream, type);
            }
        }

        private void SerializeBody(object message, Stream ms)
        {
            RuntimeTypeModel.Default.Serialize(ms, message);
        }

        private object DeserializeBody(Stream bodyStream, Type type)
        {
            try
            {
                // Any error is rethrown as DeserializationException carrying the target type, with
                // the original as inner exception.
                return RuntimeTypeModel.Default.Deserialize(bodyStream, null, type);
            }
            catch (Exception ex)
            {
                throw new DeserializationException(type, ex);
            }
        }

        /// <summary>
        /// Reads the whole buffer as one Container with no length prefix, matching the Container
        /// path of Serialize.
        /// </summary>
        private static Container<TMessageType> UnpackContainer(byte[] bytes)
        {
            var stream = new MemoryStream(bytes);
            return Serializer.Deserialize<Container<TMessageType>>(stream);
        }

        public object Deserialize(byte[] message)
        {
            TMessageType type;
            MemoryStream bodyStream;

            if (this.convertor != null)
            {
                // The id is read from the first two bytes in host byte order, and swapped when
                // big-endian is configured. A message shorter than two bytes throws from
                // BitConverter.
                var rawType = BitConverter.ToInt16(message, 0);
                if (this.useBigEndian)
                {
                    rawType = SwapBytes(rawType);
                }

                type = this.convertor.Parse(rawType);
                // The body stream is a view over the input array from offset 2, not a copy; a
                // two-byte message gives an empty body.
                bodyStream = new MemoryStream(message, 2, message.Length - 2);
            }
            else
            {
                var container = UnpackContainer(message);
                type = container.Type;

                if (container.Body == null)
                {
                    throw new ArgumentNullException("Container.Body is null", (Exception)null);
                }

                bodyStream = new MemoryStream(container.Body);
            }

            // Can only be true for reference-type ids, such as a convertor returning null. For
            // enum ids this comparison is always false.
            if (type == null)
            {
                throw new InvalidOperationException(string.Format("odd protobuf message: type == null. body.Length = {0}", bodyStream.Length));
            }

            // An id with no registered type throws, even if the convertor produced it without
            // error.
            if (!this.id2Type.ContainsKey(type))
            {
                throw new UnknownMessageTypeException(type);
            }

            var messageType = this.id2Type[type];
            return this.UnpackAndDeserializeBody(messageType, bodyStream);
        }
    }
}
