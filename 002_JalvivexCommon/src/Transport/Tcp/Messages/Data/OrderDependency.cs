/*
 * OrderDependency is a protobuf contract that links an order to a dependent order id with a
 * dependency type, and its equality is based on that id alone.
 */
using ProtoBuf;
using System;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
	[ProtoContract]
	public class OrderDependency : IEquatable<OrderDependency>
	{
		[ProtoMember(1)]
		public string DependentOrderId { get; set; }

		[ProtoMember(2)]
		public OrderDependencyType OrderDependencyType { get; set; }

		/// <summary>
		/// The dependency type is ignored, so two entries for the same dependent order are equal
		/// even if their types differ.
		/// </summary>
		public bool Equals(OrderDependency other)
		{
			if (other == null)
			{
				return false;
			}
			return DependentOrderId == other.DependentOrderId;
		}

		/// <summary>
		/// Hashes the same field that Equals compares, so equal dependencies produce equal hash
		/// codes.
		/// </summary>
		public override int GetHashCode()
		{
			return DependentOrderId.GetHashCode();
		}
	}
}
