// Stand-in for the Windows Runtime base API: Windows.Foundation.TypedEventHandler,
// Windows.Storage.Streams (IBuffer, DataWriter) and Windows.Security.Cryptography.CryptographicBuffer.
using System.Collections.Generic;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
    }

    // The only IBuffer this stand-in makes or reads: a copy of some bytes.
    internal sealed class ByteBuffer : IBuffer
    {
        internal readonly byte[] Bytes;

        internal ByteBuffer(byte[] bytes)
        {
            Bytes = bytes;
        }
    }

    public sealed class DataWriter
    {
        private readonly List<byte> bytes = new List<byte>();

        public void WriteBytes(byte[] value)
        {
            bytes.AddRange(value);
        }

        public void WriteByte(byte value)
        {
            bytes.Add(value);
        }

        // Returns what was written and empties the writer, so it can be used again.
        public IBuffer DetachBuffer()
        {
            var buffer = new ByteBuffer(bytes.ToArray());
            bytes.Clear();
            return buffer;
        }
    }
}

namespace Windows.Security.Cryptography
{
    using Windows.Storage.Streams;

    public static class CryptographicBuffer
    {
        public static void CopyToByteArray(IBuffer buffer, out byte[] value)
        {
            value = (byte[])((ByteBuffer)buffer).Bytes.Clone();
        }
    }
}
