// Stand-in for MFAAvalonia.exe, which the launcher in MaaCQ starts; the real program is not
// part of this project. It prints what the launcher handed it: working directory and runtime settings.
using System;

internal static class Program
{
    private static void Main()
    {
        Console.WriteLine("MFAAvalonia stand-in: working directory " + Environment.CurrentDirectory
            + ", DOTNET_ROOT " + Environment.GetEnvironmentVariable("DOTNET_ROOT")
            + ", DOTNET_MULTILEVEL_LOOKUP " + Environment.GetEnvironmentVariable("DOTNET_MULTILEVEL_LOOKUP"));
    }
}
