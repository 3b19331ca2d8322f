using System;
using System.Runtime.CompilerServices;
using MemoryPinning;

namespace SecureArrays
{
    /// <summary>
    /// Non-generic base of <see cref="SecureArray{T}"/>: pins the buffer, locks it when noswap is
    /// set, and on dispose wipes, unlocks and unpins it through <see cref="PinningBase{T}"/>.
    /// </summary>
    public abstract class SecureArray : IDisposable
    {
        private Pinning pinning;

        /// <summary>
        /// A zero-length buffer holds nothing to pin, lock or wipe, so it is left alone.
        /// </summary>
        protected void Init(Array buffer, long sizeInBytes, bool noswap)
        {
            if (sizeInBytes > 0)
                pinning = new Pinning(buffer, checked((uint)sizeInBytes), noswap);
        }

        protected static int BuiltInTypeElementSize<T>() => Unsafe.SizeOf<T>();

        /// <summary>
        /// Writes zeros over the array; a null or empty array is left as it is.
        /// </summary>
        public static void Zero<T>(T[] array) where T : struct
        {
            if (array != null && array.Length > 0)
                new Pinning(array, checked((uint)(BuiltInTypeElementSize<T>() * array.LongLength)), false).Dispose();
        }

        public void Dispose()
        {
            pinning?.Dispose();
        }

        private sealed class Pinning : PinningBase<Array>
        {
            public Pinning(Array pinned, uint size, bool noswap) : base(pinned, size, noswap)
            {
            }
        }
    }
}
