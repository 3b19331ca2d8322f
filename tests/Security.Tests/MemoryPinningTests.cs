/*
 * Tests that PinningBase wipes strings and primitive arrays on dispose and rejects other types and
 * a zero size. It also exercises the native lock, unlock and zero loaders on a pinned buffer.
 */
using System;
using System.Runtime.InteropServices;
using CrossPlatform;
using MemoryPinning;
using Xunit;

namespace Security.Tests
{
    public class MemoryPinningTests
    {
        /// <summary>
        /// Subclass that reaches PinningBase through its two-argument constructor, without a noswap
        /// flag.
        /// </summary>
        private sealed class Pinned<T> : PinningBase<T> where T : class
        {
            public Pinned(T pinned, uint size) : base(pinned, size)
            {
            }
        }

        [Fact]
        public void PinnedStringIsWipedOnDispose()
        {
            var secret = new string('s', 8);
            // 16 bytes covers 8 UTF-16 chars of 2 bytes each.
            var pinned = new Pinned<string>(secret, 16);
            Assert.Same(secret, pinned.Value);

            pinned.Dispose();

            // The string itself is overwritten in place, so the same instance now reads as eight
            // NUL chars.
            Assert.Equal(new string('\0', 8), secret);
            Assert.Throws<ObjectDisposedException>(() => pinned.Value);
        }

        [Fact]
        public void PinnedPrimitiveArrayIsWipedOnDispose()
        {
            var secret = new short[] { 1, 2, 3 };

            // 6 bytes is 3 shorts of 2 bytes each.
            new Pinned<short[]>(secret, 6).Dispose();

            Assert.Equal(new short[3], secret);
        }

        [Fact]
        public void OnlyStringsAndPrimitiveArraysOfSomeSizeArePinned()
        {
            Assert.Throws<ArgumentException>(() => new Pinned<string[]>(new[] { "a" }, 8));
            Assert.Throws<ArgumentException>(() => new Pinned<object>(42, 4));
            // ThrowsAny also accepts types derived from ArgumentException for the zero size.
            Assert.ThrowsAny<ArgumentException>(() => new Pinned<byte[]>(new byte[4], 0));
        }

        [Fact]
        public void NativeLoadersLockUnlockAndZeroPinnedBuffer()
        {
            // Filled with 0xFF so the zeroing is visible; the pinned handle keeps the address
            // fixed for the native calls and is freed in finally.
            var buffer = new byte[64];
            Array.Fill(buffer, (byte)0xFF);
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                var ptr = handle.AddrOfPinnedObject();
                var size = new UIntPtr((uint)buffer.Length);
                var loader = new VirtualLockLoader();

                Assert.True(loader.VirtualLock(ptr, size));
                Assert.True(loader.VirtualUnlock(ptr, size));
                new ZeroMemoryLoader().ZeroMemory(ptr, size);

                Assert.Equal(new byte[64], buffer);
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
