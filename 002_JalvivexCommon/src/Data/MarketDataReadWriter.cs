/*
 * Records selected market-data messages to a file and reads them back. Each record holds an Int32
 * payload length, the UTC write time as DateTime.ToBinary, then the serialized payload bytes.
 * MarketDataWriter appends records, and MarketDataReader reads the same three fields in the same
 * order, deserializes the payload and tags it with the type from the ProtoBufMessageAttribute on
 * the payload object's class.
 */
using Jalvivex.Common.Data;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using NLog;
using System;
using System.IO;
using System.Linq;

namespace Jalvivex.Common.Data
{
    public class MarketDataReader : IDisposable
    {
        private readonly FileStream fs;
        private readonly BinaryReader binaryReader;
        private readonly IProtoBufSerializer serializer;

        /// <summary>
        /// FileMode.Open throws if the file does not exist.
        /// </summary>
        public MarketDataReader(string path, IProtoBufSerializer serializer)
        {
            this.serializer = serializer;
            fs = new FileStream(path, FileMode.Open);
            binaryReader = new BinaryReader(fs);
        }

        public void Dispose()
        {
            fs.Dispose();
            binaryReader.Dispose();
        }

        /// <summary>
        /// True once the position is within one byte of the end; an empty file counts as ended from
        /// the start.
        /// </summary>
        public bool IsEndOfFile => binaryReader.BaseStream.Position >= binaryReader.BaseStream.Length - 1;

        /// <summary>
        /// Reads one record; a truncated length or time field makes ReadInt32 or ReadInt64 throw
        /// EndOfStreamException.
        /// </summary>
        public virtual RecordedDataMessage ReadRecordedMessage()
        {
            var inMessage = new RecordedDataMessage();
            var length = binaryReader.ReadInt32();
            var date = DateTime.FromBinary(binaryReader.ReadInt64());
            var message = new byte[length];
            binaryReader.Read(message, 0, length);
            inMessage.Message = serializer.Deserialize(message);
            inMessage.Type = GetMessageType(inMessage.Message);
            inMessage.RecordingDateTimeUtc = date;
            return inMessage;
        }

        /// <summary>
        /// Takes the first ProtoBufMessageAttribute, inherited ones included; First throws if the
        /// class has none.
        /// </summary>
        public Jalvivex.Common.Transport.Tcp.Messages.Meta.MessageType GetMessageType(object message)
        {
            var attr = message.GetType().GetCustomAttributes(typeof(ProtoBufMessageAttribute), true).First() as ProtoBufMessageAttribute;
            return (Jalvivex.Common.Transport.Tcp.Messages.Meta.MessageType)attr.Type;
        }
    }

    public class MarketDataWriter : IDisposable
    {
        static readonly Logger logger = LogManager.GetCurrentClassLogger();
        readonly IProtoBufSerializer serializer;
        readonly BinaryWriter writer;
        readonly FileStream fs;

        public MarketDataWriter(string path, IProtoBufSerializer serializer)
        {
            this.serializer = serializer;
            // FileMode.Create overwrites an existing file.
            fs = new FileStream(path, FileMode.Create);
            writer = new BinaryWriter(fs);
        }

        public void Dispose()
        {
            fs.Dispose();
            writer.Dispose();
        }

        /// <summary>
        /// Deserializes only to learn the type, then writes the original bytes unchanged. Only the
        /// six listed market-data types are written and others are dropped silently. Any failure,
        /// including a class with no attribute, is logged and swallowed, so this method does not
        /// throw to its caller.
        /// </summary>
        public void WriteMarketData(byte[] message)
        {
            try
            {
                var inMessage = new RecordedDataMessage();
                inMessage.Message = serializer.Deserialize(message);
                var type = GetMessageType(inMessage.Message);
                if (type == Transport.Tcp.Messages.Meta.MessageType.HistoryChartResponse ||
                    type == Transport.Tcp.Messages.Meta.MessageType.BidAsk ||
                    type == Transport.Tcp.Messages.Meta.MessageType.L1Quotes ||
                    type == Transport.Tcp.Messages.Meta.MessageType.Level2 ||
                    type == Transport.Tcp.Messages.Meta.MessageType.Level2UpdateCache ||
                    type == Transport.Tcp.Messages.Meta.MessageType.MarketPrint)
                {
                    writer.Write(message.Length);
                    writer.Write(DateTime.UtcNow.ToBinary());
                    writer.Write(message);
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex,"Error writing output");
            }
        }

        public Jalvivex.Common.Transport.Tcp.Messages.Meta.MessageType GetMessageType(object message)
        {
            var attr = message.GetType().GetCustomAttributes(typeof(ProtoBufMessageAttribute), true).First() as ProtoBufMessageAttribute;
            return (Jalvivex.Common.Transport.Tcp.Messages.Meta.MessageType)attr.Type;
        }
    }

    /// <summary>
    /// One record as read back: the payload object, its type and the UTC time it was written.
    /// </summary>
    public class RecordedDataMessage
    {
        public DateTime RecordingDateTimeUtc { get; set; }
        public Jalvivex.Common.Transport.Tcp.Messages.Meta.MessageType Type { get; set; }
        public object Message { get; set; }
    }
}
