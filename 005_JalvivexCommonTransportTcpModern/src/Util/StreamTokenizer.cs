using System.Collections.Generic;
using System;
using System.IO;

namespace Jalvivex.Common.Transport.Tcp.Modern2.Util
{
	/// <summary>
	/// Splits a byte stream into messages framed by a 4-byte length prefix in platform byte order
	/// (little-endian on x86; reversed when UseBigEndian), followed by that many payload bytes. A
	/// header or payload may span any number of chunks.
	/// </summary>
	public class StreamTokenizer
	{
		private readonly byte[] headerBuffer = new byte[4];
		private readonly IStreamTokenizerSettingsProvider settings;
		private byte[] messageBuffer;
		private int messageBytesRequired;
		private int headerBytesRequired = 4;

		public StreamTokenizer(IStreamTokenizerSettingsProvider settings)
		{
			this.settings = settings;
		}

		/// <summary>
		/// True when the tokenizer sits between messages, with no partial header or payload
		/// pending.
		/// </summary>
		public bool IsFinished
		{
			get
			{
				lock (this)
				{
					return (messageBytesRequired == 0 && headerBytesRequired == headerBuffer.Length);
				}
			}
		}

		/// <summary>
		/// The yielded sequence is lazy, so nothing is parsed until it is enumerated. The lock is
		/// held across every yield, and an exception from the size check leaves the partially read
		/// state behind.
		/// </summary>
		public IEnumerable<byte[]> Parse(byte[] chunk, int chunkSize)
		{
			lock (this)
			{
				var chunkPos = 0;
				while (chunkPos < chunkSize)
				{
					if (headerBytesRequired > 0)
					{
						var bytesToCopy = headerBytesRequired;
						if (chunkSize - chunkPos < headerBytesRequired)
						{
							bytesToCopy = chunkSize - chunkPos;
						}
						Buffer.BlockCopy(chunk, chunkPos, headerBuffer, headerBuffer.Length - headerBytesRequired, bytesToCopy);
						chunkPos += bytesToCopy;
						headerBytesRequired -= bytesToCopy;
						if (headerBytesRequired == 0)
						{
							// Reversed back for big-endian channels, as Send reversed it.
							if (settings.UseBigEndian)
								Array.Reverse(headerBuffer);
							messageBytesRequired = BitConverter.ToInt32(headerBuffer, 0);

							// A negative length or one above MaxMessageSize is rejected before any
							// allocation is made. For example, a header whose value decodes to 100
							// with MaxMessageSize 64 throws.
							if (messageBytesRequired > settings.MaxMessageSize || messageBytesRequired < 0)
								throw new InvalidDataException("Cannot parse message of size " +
									messageBytesRequired + ". It's too big.");

							messageBuffer = new byte[messageBytesRequired];
							// A zero-length message produces no payload bytes to wait for, so the
							// empty array is emitted here and the parser goes straight back to
							// reading a header.
							if (messageBytesRequired == 0)
							{
								headerBytesRequired = headerBuffer.Length;
								yield return messageBuffer;
							}
						}
					}
					else if (messageBytesRequired > 0)
					{
						var bytesToCopy = messageBytesRequired;
						if (chunkSize - chunkPos < messageBytesRequired)
						{
							bytesToCopy = chunkSize - chunkPos;
						}
						Buffer.BlockCopy(chunk, chunkPos, messageBuffer,
										messageBuffer.Length - messageBytesRequired,
										bytesToCopy);

						chunkPos += bytesToCopy;
						messageBytesRequired -= bytesToCopy;
						if (messageBytesRequired == 0)
						{
							// Ready a new header for the next message we receive
							headerBytesRequired = headerBuffer.Length;
							yield return messageBuffer;
						}
					}
				}
			}
		}
	}
}
