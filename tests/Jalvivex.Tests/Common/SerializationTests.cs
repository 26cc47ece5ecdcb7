/*
 * Round-trips transport messages through the little-endian protobuf serializer, set up as the
 * class summary states. The tests check the header bytes it writes, the LZMA packing of large
 * messages, exchange codes, localized strings, and an assembly holding an unfinished type. One
 * shared instance serves every test except the dynamic-assembly one, which builds its own
 * serializer after defining the type.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Jalvivex.Common.Utils;
using ProtoBuf.Meta;
using Xunit;

namespace Jalvivex.Tests.Common
{
	/// <summary>The serializers as ClientApiInstaller registers them: DefaultConvertor, scanAll.</summary>
	public class SerializationTests
	{
		private static readonly IProtoBufSerializer little = new ProtoBufLittleEndianSerializer<MessageType>(new DefaultConvertor(), true);
		
		private static MarketPrint Print(int i) => new MarketPrint
		{
			Symbol = "AAPL~US", Price = 150.25 + i, Size = 100 + i, Time = new DateTime(2024, 3, 5, 10, 0, i % 60),
			Exchange = Exchange.A, Volume = 1000 * i, Condition = "@", Hit = HitType.AtAsk, DoesUpdateLastPrice = true
		};

		private static void AssertSamePrint(MarketPrint expected, MarketPrint actual)
		{
			// ToString covers the main fields, and Hit and DoesUpdateLastPrice are compared
			// separately.
			Assert.Equal(expected.ToString(), actual.ToString());
			Assert.Equal((expected.Hit, expected.DoesUpdateLastPrice), (actual.Hit, actual.DoesUpdateLastPrice));
		}

		[Fact]
		public void PlainMessageRoundTripsWithLittleEndianTypeId()
		{
			var order = new Order
			{
				Id = "o1", Symbol = "AAPL~US", Qty = 300, Side = Side.SellShort, OrderType = OrderType.StopLimit,
				Price = 10.5, TriggerPrice = 10.4, Status = OrderStatus.PartiallyFilled, ExecutedQty = 100,
				PlaceTime = new DateTime(2024, 3, 5, 9, 31, 0), SegmentId = Guid.NewGuid(), ExchangeOrderId = Guid.NewGuid(),
				OrderDependencies = new[] { new OrderDependency { DependentOrderId = "o0", OrderDependencyType = OrderDependencyType.BackOrderActivation } }
			};

			var bytes = little.Serialize(order);
			// The output starts with the MessageType as a two-byte little-endian number: the enum
			// value, then a zero high byte.
			Assert.Equal(new byte[] { (byte)MessageType.Order, 0 }, bytes.Take(2));

			var back = Assert.IsType<Order>(little.Deserialize(bytes));
			Assert.Equal(order.ToString(), back.ToString());
			Assert.Equal(order.OrderDependencies, back.OrderDependencies);
		}

		[Fact]
		public void PackableMessageTravelsLzmaPackedAndComesBack()
		{
			var prints = Enumerable.Range(0, 300).Select(Print).ToList();
			var response = new PrintsHistoryResponse(Guid.NewGuid(), "AAPL~US", prints, "user");
			var plain = new MemoryStream();
			// The plain protobuf bytes of the same response give the unpacked size to compare
			// against.
			RuntimeTypeModel.Default.Serialize(plain, response);

			var bytes = little.Serialize(response);
			// type id, 5 LZMA property bytes, 8-byte unpacked length, packed data
			Assert.Equal(0x5D, bytes[2]);
			// Offset 7 is the 2 type-id bytes plus the 5 property bytes, and the length stored
			// there equals the plain serialized size.
			Assert.Equal(plain.Length, BitConverter.ToInt64(bytes, 7));
			// 300 similar prints pack to less than half their plain size.
			Assert.True(bytes.Length < plain.Length / 2);

			var back = Assert.IsType<PrintsHistoryResponse>(little.Deserialize(bytes));
			Assert.Equal(response.RequestId, back.RequestId);
			Assert.Equal(300, back.Prints.Count);
			for (var i = 0; i < prints.Count; i++)
				AssertSamePrint(prints[i], back.Prints[i]);
		}

		[Fact]
		public void SerializerSkipsDynamicAssembliesWhoseTypesAreStillBeingBuilt()
		{
			// CreateType is never called, so the assembly still holds a type under construction
			// when the serializer is built and scans assemblies. The test passes if that scan and
			// a heartbeat round trip both succeed.
			var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Unfinished"), AssemblyBuilderAccess.Run);
			assembly.DefineDynamicModule("Unfinished").DefineType("Proxy", TypeAttributes.Public);
			var serializer = new ProtoBufLittleEndianSerializer<MessageType>(new DefaultConvertor(), true);
			Assert.IsType<HeartBeatMessage>(serializer.Deserialize(serializer.Serialize(new HeartBeatMessage())));
		}

		[Fact]
		public void PrintsFromAibAndBarclaysComeBackWithTheirOwnExchange()
		{
			// After a round trip, each exchange must format back to its own code.
			foreach (var (exchange, code) in new[] { (Exchange.AIBK, "AIBK"), (Exchange.BARC, "BARC") })
			{
				var print = Print(1);
				print.Exchange = exchange;
				var back = Assert.IsType<MarketPrint>(little.Deserialize(little.Serialize(print)));
				Assert.Equal(code, ExchangeMapper.Format(back.Exchange));
			}
		}

		[Fact]
		public void LocalizedStringTravelsThroughItsSurrogate()
		{
			var message = Strings.T("Order {0} for {1} shares rejected: {2}", "o1", 100, Side.SellShort);
			var update = new OrderStatusUpdate { OrderId = "o1", NewStatus = OrderStatus.Rejected, RejectMessage = message };

			var back = Assert.IsType<OrderStatusUpdate>(little.Deserialize(little.Serialize(update))).RejectMessage;
			// The format arguments travel with the string, so the text is rebuilt with o1, 100 and
			// the enum name SellShort. A missing message stays null.
			Assert.Equal("Order o1 for 100 shares rejected: SellShort", back.ToString());
			Assert.Null(((OrderStatusUpdate)little.Deserialize(little.Serialize(new OrderStatusUpdate { OrderId = "o2" }))).RejectMessage);
		}
	}
}
