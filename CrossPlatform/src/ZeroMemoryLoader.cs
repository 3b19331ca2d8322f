/*
 * Zeroes a block of native memory by calling RtlZeroMemory on Windows or bzero elsewhere, with the
 * choice made once in the constructor. The chosen function is kept in a delegate that ZeroMemory
 * invokes, wrapping any exception in InvalidOperationException. The static Zero helper builds a
 * new loader on every call.
 */
using System;
using System.Runtime.InteropServices;

namespace CrossPlatform
{
    public interface IZeroMemoryLoader
    {
        void ZeroMemory(IntPtr ptr, UIntPtr cnt);
    }

    /*
     * Provides native win api functions to zero native memory.
     * Provides native libc functions to zero native memory.
     */
    public class ZeroMemoryLoader : IZeroMemoryLoader
    {
        // windows native function
        private const string WinZeroMemFunction = "RtlZeroMemory";
        // library function
        private const string NonWinZeroMemFunction = "bzero";

        /// <summary>
        /// Holds the platform function; assigned only in the constructor.
        /// </summary>
        private readonly Action<IntPtr, UIntPtr> zeroMemory;

        // non windows
        [DllImport(Constants.LibNonWin, EntryPoint = ZeroMemoryLoader.NonWinZeroMemFunction)]
        private static extern void ZeroMemoryNonWin(IntPtr dest, UIntPtr size);
        // windows
        [DllImport(Constants.LibWin, EntryPoint = ZeroMemoryLoader.WinZeroMemFunction)]
        private static extern void ZeroMemoryWin(IntPtr dest, UIntPtr size);

        public ZeroMemoryLoader()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                zeroMemory = ZeroMemoryWin;
            }
            else
            {
                zeroMemory = ZeroMemoryNonWin;
            }
        }

        /// <summary>
        /// The caller must pass a valid pointer and byte count; a count of zero writes nothing.
        /// </summary>
        public void ZeroMemory(IntPtr ptr, UIntPtr cnt)
        {
            try
            {
                zeroMemory.Invoke(ptr, cnt);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Failed to run native zero memory function", ex);
            }
        }

        /// <summary>
        /// Each call repeats the OS check because it makes a new instance; reuse one instance when
        /// zeroing often.
        /// </summary>
        public static void Zero(IntPtr ptr, UIntPtr cnt)
        {
            ZeroMemoryLoader loader = new ZeroMemoryLoader();
            loader.ZeroMemory(ptr, cnt);
        }
    }
}
