/*
 * Pins a string or primitive-element array with a GCHandle so its address stays fixed, and passes
 * that address and a caller-given byte count to VirtualLock when noswap is set. The constructor
 * checks its inputs and then Init pins and locks. Dispose zeroes the same range, unlocks it if it
 * was locked, and frees the handle. Value returns the object until disposal.
 */
using System;
using System.Runtime.InteropServices;
using CrossPlatform;

namespace MemoryPinning
{
    public abstract class PinningBase<T> : IDisposable where T : class
    {
        private GCHandle gcHandle;
        private IntPtr pinnedPtr;
        private UIntPtr nativeSize;

        private bool disposedValue;

        private readonly VirtualLockLoader virtualLockLoader;
        private readonly ZeroMemoryLoader zeroMemoryLoader;
        private readonly T pinned;
        private readonly uint size;
        private readonly bool noswap;

        private const string error = "Pinned object has to be a string or primative array";

        public PinningBase(T pinned, uint size, bool noswap = true)
        {
            virtualLockLoader = new VirtualLockLoader();
            zeroMemoryLoader = new ZeroMemoryLoader();

            // A null object throws before anything is pinned, and a zero size throws next, so the
            // lock and zero calls never get an empty range.
            this.pinned = pinned ?? throw new ArgumentNullException(nameof(pinned));
            if (size == 0)
                throw new ArgumentOutOfRangeException(nameof(size));
            this.size = size;
            this.noswap = noswap;
            ValidatePinnedType();
            Init();
        }

        private void ValidatePinnedType()
        {
            if (pinned is Array || pinned is string)
            {
                // Strings pass, but arrays pass only with a primitive element type: an int[] is
                // accepted, while an object[] or decimal[] is rejected.
                if (pinned is Array arr && !arr.GetType().GetElementType().IsPrimitive)
                    throw new ArgumentException(error, nameof(pinned));
            }
            else
            {
                throw new ArgumentException(error, nameof(pinned));
            }
        }

        private void Init()
        {
            nativeSize = new UIntPtr(size);
            gcHandle = GCHandle.Alloc(pinned, GCHandleType.Pinned);    
            // The address stays valid only while the pinned handle is allocated, which is why
            // Dispose zeroes and unlocks before freeing it.
            pinnedPtr = gcHandle.AddrOfPinnedObject();
            if (noswap)
            {
                virtualLockLoader.VirtualLock(pinnedPtr, nativeSize);   
            }          
        }

        public T Value
        {
            get 
            {
                if (disposedValue)
                    throw new ObjectDisposedException(GetType().FullName);
                else
                    return pinned;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (pinnedPtr != IntPtr.Zero)
                {
                    zeroMemoryLoader.ZeroMemory(pinnedPtr, nativeSize);
                    if (noswap)
                    {
                        virtualLockLoader.VirtualUnlock(pinnedPtr, nativeSize); 
                    }
                    // Clearing the pointer stops a later call from zeroing or unlocking the range
                    // again.
                    pinnedPtr = IntPtr.Zero;
                }

                if (gcHandle.IsAllocated)
                {
                    gcHandle.Free();
                }

                disposedValue = true;
            }
        }

        ~PinningBase()
        {
            // This runs only if Dispose() was never called, because Dispose() suppresses
            // finalization.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
