/*
 * Copies a MemoryStream's written bytes, finding their end through its private _length field:
 * CreateShallowCopy wraps the same buffer, CreateDeepCopy duplicates it.
 */
using System.IO;
using System.Reflection;

namespace Jalvivex.ClientTerminal.Framework.Settings.Migrations.Framework
{
    public static class MemoryStreamExtensions
    {
        private static readonly FieldInfo memoryStreamInternalLength =
            typeof(MemoryStream).GetField("_length", BindingFlags.NonPublic | BindingFlags.Instance);

        public static MemoryStream CreateShallowCopy(this MemoryStream stream)
        {
            // No bytes are copied, so writes into this buffer are seen by both streams.
            return new MemoryStream(stream.GetBuffer(), 0, (int) memoryStreamInternalLength.GetValue(stream));
        }

        public static MemoryStream CreateDeepCopy(this MemoryStream stream)
        {
            var copy = new MemoryStream();
            copy.Write(stream.GetBuffer(), 0, (int) memoryStreamInternalLength.GetValue(stream));
            // Rewound so readers start at the first byte, not past the copied data.
            copy.Seek(0, SeekOrigin.Begin);
            return copy;
        }
    }
}
