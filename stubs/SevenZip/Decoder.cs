// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA.Decoder, which no registry serves: it hands
// the decompression to SharpCompress's LzmaStream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public class Decoder
    {
        private byte[] properties;

        public void SetDecoderProperties(byte[] properties)
        {
            if (properties.Length < 5)
            {
                throw new ArgumentException("LZMA properties need 5 bytes", nameof(properties));
            }

            this.properties = properties;
        }

        /// <summary>
        /// Writes exactly outSize decompressed bytes, read from the next inSize bytes of inStream.
        /// Progress is not reported (the caller passes null).
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, object progress)
        {
            if (outSize == 0)
            {
                return;
            }

            // Not disposed: disposing LzmaStream would close the caller's inStream.
            new LzmaStream(properties, inStream, inSize, outSize).CopyTo(outStream);
        }
    }
}
