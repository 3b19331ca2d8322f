/*
 * Holds the native library names that the loaders' DllImport declarations bind to.
 */
namespace CrossPlatform
{
    internal static class Constants
    {
        internal const string LibWin = "kernel32";
        internal const string LibNonWin = "libc";
    }
}
