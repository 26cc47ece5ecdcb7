/*
 * Converts setting values between objects and text through TypeConverter. A string input is
 * trimmed and passed to the subclass's Parse. Only values of the handled type are turned to text
 * by ConvertToText, and everything else goes to the base converter. The list converter reuses the
 * item converter for each ';'-separated entry.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Jalvivex.Config.Enums;

namespace Jalvivex.Config.Custom
{
	/// <summary>
	/// Text form of a TypeConverter-backed setting value; ConvertToText and Parse are the two
	/// directions.
	/// </summary>
	public abstract class TextConverter<T> : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			=> sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			=> destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			=> value is string text ? Parse(text.Trim()) : base.ConvertFrom(context, culture, value);

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			=> destinationType == typeof(string) && value is T typed ? ConvertToText(typed) : base.ConvertTo(context, culture, value, destinationType);

		protected abstract T Parse(string text);

		protected abstract string ConvertToText(T value);
	}

	/// <summary>
	/// "host:port".
	/// </summary>
	public class ServerAddressConverter : TextConverter<ServerAddress>
	{
		protected override ServerAddress Parse(string text)
		{
			// LastIndexOf keeps colons in the host: "::1:8080" splits at index 3 into host "::1"
			// and port 8080.
			var separator = text.LastIndexOf(':');
			// -1 means there is no colon and 0 means an empty host; an empty or non-numeric port
			// makes int.Parse throw instead.
			if (separator <= 0)
				throw new FormatException("Server address must look like host:port, got `" + text + "`");
			return new ServerAddress
			{
				Host = text.Substring(0, separator),
				Port = int.Parse(text.Substring(separator + 1), CultureInfo.InvariantCulture)
			};
		}

		protected override string ConvertToText(ServerAddress value) => value.Host + ":" + value.Port.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// "MARKET:string", the market by its MajorMarkets name.
	/// </summary>
	public class EnumAndStringItemConverter : TextConverter<EnumAndStringItem>
	{
		protected override EnumAndStringItem Parse(string text)
		{
			// IndexOf splits at the first colon, so the value may hold more colons: "m:a:b" gives
			// market name "m" and String "a:b".
			var separator = text.IndexOf(':');
			if (separator <= 0)
				throw new FormatException("Item must look like MARKET:value, got `" + text + "`");
			// The market name is matched ignoring case, and an unknown name makes Enum.Parse throw
			// ArgumentException.
			return new EnumAndStringItem
			{
				Market = (MajorMarkets)Enum.Parse(typeof(MajorMarkets), text.Substring(0, separator).Trim(), true),
				String = text.Substring(separator + 1).Trim()
			};
		}

		/// <summary>
		/// Writes the enum member's name, which Parse reads back.
		/// </summary>
		protected override string ConvertToText(EnumAndStringItem value) => value.Market + ":" + value.String;
	}

	/// <summary>
	/// Items in the form of EnumAndStringItemConverter, separated by ';'.
	/// </summary>
	public class EnumAndStringListConverter : TextConverter<EnumAndStringList>
	{
		private static readonly EnumAndStringItemConverter ItemConverter = new EnumAndStringItemConverter();

		protected override EnumAndStringList Parse(string text)
		{
			var list = new EnumAndStringList();
			// RemoveEmptyEntries drops ";;" gaps, and the Where drops blank entries such as " ".
			// ConvertFromInvariantString goes through ConvertFrom, which trims each item, so "A:x;
			// ;B:y" yields two items.
			list.AddRange(text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
				.Where(item => item.Trim().Length > 0)
				.Select(item => (EnumAndStringItem)ItemConverter.ConvertFromInvariantString(item)));
			return list;
		}

		protected override string ConvertToText(EnumAndStringList value)
			=> string.Join(";", value.Select(item => ItemConverter.ConvertToInvariantString(item)));
	}
}
