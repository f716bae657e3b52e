/*
 * Adds the parameter format on top of the base reader and writer. Each read first consumes the
 * 4-byte length prefix, either on its own for strings or inside a fixed-size read for integers.
 * The bytes then go to CmepPrimitives for checking and decoding. ReadParam picks the reader from a
 * requested Type, mirroring the value dispatch in CmepPrimitives.GetBytesParam that WriteParam
 * uses.
 */
using Velteto.NTsil.Cmep.Foundation;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.NTsil.Cmep.Engine
{
    internal class CmepReaderWriter : NetworkReaderWriter
    {
        public CmepReaderWriter(Stream stream) : base(stream)
        {
        }

        public async Task<string> ReadString(CancellationToken cancellation)
        {
            var byteCount = await base.ReadInt32(cancellation).ConfigureAwait(false);
            // A zero length yields an empty string, and no payload bytes are read.
            if (byteCount == 0) return "";
            if (byteCount < 0)
                throw new InvalidDataException("Wrong parameter length: " + byteCount.ToString());
            byte[] bytes = await StreamHelper.ReadAllAsync(this.Stream, byteCount, cancellation).ConfigureAwait(false);
            // ReadAllAsync returns fewer bytes when the stream ends, so a short payload is
            // reported as end of stream.
            if (bytes.Length != byteCount)
                throw new EndOfStreamException("Unable to read beyond EOF.");
            return CmepPrimitives.ReadStringParam(bytes);
        }
        /// <summary>
        /// Reads the prefix and the value in one call, 6 bytes in all. A length other than 2 throws
        /// ArgumentException, and a truncated read fails while decoding the shorter array.
        /// </summary>
        public async Task<short> ReadInt16Param(CancellationToken cancellation)
            => CmepPrimitives.ReadInt16Param(await StreamHelper.ReadAllAsync(this.Stream, 2 + 4, cancellation).ConfigureAwait(false));

        public async Task<Int32> ReadInt32Param(CancellationToken cancellation)
            => CmepPrimitives.ReadInt32Param(await StreamHelper.ReadAllAsync(this.Stream, 4 + 4, cancellation).ConfigureAwait(false));
        public async Task<long> ReadInt64Param(CancellationToken cancellation)
            => CmepPrimitives.ReadInt64Param(await StreamHelper.ReadAllAsync(this.Stream, 8 + 4, cancellation).ConfigureAwait(false));
        public Task<string> ReadStringParam(CancellationToken cancellation)
            => this.ReadString(cancellation);

        /// <summary>
        /// The Type is compared exactly. Any type other than Int32, String, short or long throws
        /// NotSupportedException.
        /// </summary>
        public async Task<object> ReadParam(Type type, CancellationToken cancellation)
        {
            if (type == typeof(Int32))
                return await this.ReadInt32Param(cancellation).ConfigureAwait(false);
            if (type == typeof(String))
                return await this.ReadStringParam(cancellation).ConfigureAwait(false);
            if (type == typeof(short))
                return await this.ReadInt16Param(cancellation).ConfigureAwait(false);
            if (type == typeof(long))
                return await this.ReadInt64Param(cancellation).ConfigureAwait(false);
            throw new NotSupportedException(type.Name);
        }

        public Task Write(string value, CancellationToken cancellation)
            => StreamHelper.WriteAsync(this.Stream, CmepPrimitives.GetBytesParam(value), cancellation);
        public Task WriteParam(object value, CancellationToken cancellation)
            => StreamHelper.WriteAsync(this.Stream, CmepPrimitives.GetBytesParam(value), cancellation);
    }
}
