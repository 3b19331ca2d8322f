/*
 * Locks and unlocks memory ranges through native calls, choosing the Windows or libc functions
 * once, in the constructor. The choice is stored in two delegates, so later calls go straight to
 * the platform function without checking the OS again. Both paths report success as true, and any
 * exception from a native call is rethrown as InvalidOperationException with the original kept as
 * the inner exception.
 */
using System;
using System.Runtime.InteropServices;

namespace CrossPlatform
{
    public interface IVirtualLockLoader
    {
        bool VirtualLock(IntPtr lpAddress, UIntPtr dwSize);
        bool VirtualUnlock(IntPtr lpAddress, UIntPtr dwSize);
    }

    /*
     * Provides native win api functions to lock/unlock memory.
     * Provides native libc functions to lock/unlock memory.
     */
    public class VirtualLockLoader : IVirtualLockLoader
    {
        /// <summary>
        /// Set only in the constructor; on non-Windows they hold lambdas that turn the libc int
        /// result into a bool.
        /// </summary>
        private readonly Func<IntPtr, UIntPtr, bool> virtualLock;
        private readonly Func<IntPtr, UIntPtr, bool> virtualUnlock;
        
        // windows native function
        private const string WinVirtualLockFunction = "VirtualLock";
        // windows native function
        private const string WinVirtualUnLockFunction = "VirtualUnlock";
        // library function
        private const string NonWinVirtualLockFunction = "mlock";
        // library function
        private const string NonWinVirtualUnLockFunction = "munlock";

        // non windows 
        [DllImport(Constants.LibNonWin, EntryPoint = VirtualLockLoader.NonWinVirtualLockFunction)]
        private static extern int VirtualLockNonWin(IntPtr lpAddress, UIntPtr dwSize);
        /// <summary>
        /// The same native function is reached through two names: the EntryPoint constant picks the
        /// exported symbol, and the C# method name is free.
        /// </summary>
        [DllImport(Constants.LibNonWin, EntryPoint = VirtualLockLoader.NonWinVirtualUnLockFunction)]
        private static extern int VirtualUnlockNonWin(IntPtr lpAddress, UIntPtr dwSize);
        // windows
        [DllImport(Constants.LibWin, EntryPoint = VirtualLockLoader.WinVirtualLockFunction)]
        private static extern bool VirtualLockWin(IntPtr lpAddress, UIntPtr dwSize);
        [DllImport(Constants.LibWin, EntryPoint = VirtualLockLoader.WinVirtualUnLockFunction)]
        private static extern bool VirtualUnlockWin(IntPtr lpAddress, UIntPtr dwSize);

        public VirtualLockLoader()
        {
            // The check runs once per instance; every other OS, not just Linux, takes the libc
            // branch.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // The Windows externs already return bool, so the method groups can be stored
                // without a wrapper.
                virtualLock = VirtualLockWin;
                virtualUnlock = VirtualUnlockWin;
            }
            else
            {
                // libc returns 0 on success
                virtualLock = (lpAddress, dwSize) => VirtualLockNonWin(lpAddress, dwSize) == 0;
                virtualUnlock = (lpAddress, dwSize) => VirtualUnlockNonWin(lpAddress, dwSize) == 0;
            }
        }

        /// <summary>
        /// Returns the platform function's success flag as is; a false result is not turned into an
        /// exception.
        /// </summary>
        public bool VirtualLock(IntPtr lpAddress, UIntPtr dwSize)
        {
            try
            {
                return virtualLock.Invoke(lpAddress, dwSize);
            }
            catch (Exception ex)
            {
                // A native call that throws, such as one whose library cannot be loaded, surfaces
                // here with the original exception kept as the inner exception.
                throw new InvalidOperationException("Failed to run native VirtualLock function", ex);
            }
        }

        public bool VirtualUnlock(IntPtr lpAddress, UIntPtr dwSize)
        {
            try
            {
                return virtualUnlock.Invoke(lpAddress, dwSize);
            }
            catch (Exception ex)
            {
                // Same wrapping as in VirtualLock, so callers handle a single exception type for
                // both calls.
                throw new InvalidOperationException("Failed to run native VirtualUnlock function", ex);
            }
        }
    }
}
