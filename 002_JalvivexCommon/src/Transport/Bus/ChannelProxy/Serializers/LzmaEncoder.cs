/*
 * Compresses a stream with the LZMA encoder from the 7-Zip SDK and writes it in the .lzma layout.
 * The output is the encoder properties, then the 8-byte uncompressed length, then the compressed
 * data.
 */
using System.IO;
using SevenZip;
using SevenZip.Compression.LZMA;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers
{
    public class LzmaEncoder
    {
        /// <summary>
        /// Paired by position with codePropertyValues, so both arrays must keep the same order.
        /// </summary>
        private static readonly CoderPropID[] codePropertyIds =
        {
            CoderPropID.DictionarySize,
            CoderPropID.PosStateBits,
            CoderPropID.LitContextBits,
            CoderPropID.LitPosBits,
            CoderPropID.Algorithm,
            CoderPropID.NumFastBytes,
            CoderPropID.MatchFinder,
            CoderPropID.EndMarker
        };

        private const int Dictionary = 1 << 23;     // 8 MB
        private const int PosStateBits = 2;
        private const int LitContextBits = 3;
        private const int LitPosBits = 0;    
        private const int Algorithm = 2;
        private const int NumFastBytes = 128;
        /// <summary>
        /// No end marker is written, so a decoder relies on the length field to know where the data
        /// stops.
        /// </summary>
        private const bool Eos = false;
        private const string Mf = "bt4";

        private static readonly object[] codePropertyValues =
        {
            Dictionary,
            PosStateBits,
            LitContextBits,
            LitPosBits,
            Algorithm,
            NumFastBytes,
            Mf,
            Eos
        };

        private readonly Encoder encoder;

        public LzmaEncoder()
        {
            encoder = new Encoder();
        }

        public void Compress(Stream inStream, Stream outStream)
        {
            // The properties are applied again on each call, before they are written to the
            // output.
            encoder.SetCoderProperties(codePropertyIds, codePropertyValues);
            encoder.WriteCoderProperties(outStream);
            // inStream must report its Length. The length goes out least significant byte first:
            // 300 (0x12C) is written as 2C 01 00 00 00 00 00 00.
            var fileSize = inStream.Length;
            for (var i = 0; i < 8; i++)
                outStream.WriteByte((byte)(fileSize >> (8 * i)));
            // Passing -1 for both sizes lets the encoder run until inStream ends.
            encoder.Code(inStream, outStream, -1, -1, null);
        }
    }
}
