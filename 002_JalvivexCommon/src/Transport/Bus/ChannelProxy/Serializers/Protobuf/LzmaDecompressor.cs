/*
 * Decodes the LZMA layout read for packable message bodies: five property bytes, an eight-byte
 * little-endian uncompressed size, then the compressed data.
 */
using System;
using System.IO;

using SevenZip.Compression.LZMA;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf
{
    public static class LzmaDecompressor
    {
        public static void Decompress(Stream inStream, Stream outStream)
        {
            var properties = new byte[5];
            if (inStream.Read(properties, 0, 5) != 5)
            {
                throw new Exception("Input LZMA stream is too short");
            }

            var decoder = new Decoder();
            decoder.SetDecoderProperties(properties);

            long outSize = 0;
            // Example: size bytes 10 27 00 00 00 00 00 00 give outSize 0x2710, which is 10000.
            for (var i = 0; i < 8; i++)
            {
                var v = inStream.ReadByte();
                if (v < 0)
                {
                    throw new Exception("Can't read compressed length");
                }

                outSize |= (long)(byte)v << (8 * i);
            }

            // Needs a seekable input, since everything from here to Length counts as compressed
            // data.
            var compressedSize = inStream.Length - inStream.Position;

            decoder.Code(inStream, outStream, compressedSize, outSize, null);
        }
    }
}
