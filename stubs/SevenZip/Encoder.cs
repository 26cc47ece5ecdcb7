// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA.Encoder, which no registry serves: it keeps
// the coder properties and hands the compression to SharpCompress's LzmaStream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        private int dictionarySize = 1 << 22;
        private int numFastBytes = 32;
        private bool endMarker;
        private int posStateBits = 2;
        private int litContextBits = 3;
        private int litPosBits;

        /// <summary>
        /// Algorithm and MatchFinder only tune the search for matches, not the stream format; they
        /// are left to SharpCompress.
        /// </summary>
        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            for (var i = 0; i < propIDs.Length; i++)
            {
                switch (propIDs[i])
                {
                    case CoderPropID.DictionarySize: dictionarySize = (int)properties[i]; break;
                    case CoderPropID.NumFastBytes: numFastBytes = (int)properties[i]; break;
                    case CoderPropID.EndMarker: endMarker = (bool)properties[i]; break;
                    case CoderPropID.PosStateBits: posStateBits = (int)properties[i]; break;
                    case CoderPropID.LitContextBits: litContextBits = (int)properties[i]; break;
                    case CoderPropID.LitPosBits: litPosBits = (int)properties[i]; break;
                }
            }
        }

        /// <summary>
        /// Writes the 5-byte LZMA properties header: the lc/lp/pb byte, then the dictionary size.
        /// </summary>
        public void WriteCoderProperties(Stream outStream)
        {
            outStream.WriteByte(GetLcLpPbByte());
            for (var i = 0; i < 4; i++)
            {
                outStream.WriteByte((byte)(dictionarySize >> (8 * i)));
            }
        }

        private byte GetLcLpPbByte()
        {
            var value = (posStateBits * 5 + litPosBits) * 9 + litContextBits;
            // SharpCompress always encodes with lc=3, lp=0, pb=2 (0x5D).
            if (value != 0x5D)
            {
                throw new NotSupportedException("Only lc=3, lp=0, pb=2 are supported");
            }

            return (byte)value;
        }

        /// <summary>
        /// Compresses the rest of inStream into outStream, which stays open. Sizes are not needed
        /// (the caller passes -1) and progress is not reported (the caller passes null).
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, object progress)
        {
            GetLcLpPbByte();
            using (var lzma = new LzmaStream(new LzmaEncoderProperties(endMarker, dictionarySize, numFastBytes), false, outStream))
            {
                inStream.CopyTo(lzma);
            }
        }
    }
}
