using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Security.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void LauncherStartsTheAppFromItsFolderWithTheBundledRuntime()
        {
            // This assembly runs from tests/Security.Tests/bin/<Configuration>/net10.0/.
            var testBin = new DirectoryInfo(AppContext.BaseDirectory);
            // Five Parent steps climb from net10.0 past the configuration, bin, Security.Tests and
            // tests folders. testBin.Parent.Name is the configuration, so the launcher comes from
            // the same build.
            var launcherBin = Path.Combine(testBin.Parent.Parent.Parent.Parent.Parent.FullName, "MaaCQ", "bin", testBin.Parent.Name, "net48");
            var folder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                File.Copy(Path.Combine(launcherBin, "MaaCQ.exe"), Path.Combine(folder, "MaaCQ.exe"));
                File.Copy(Path.Combine(launcherBin, "MFAAvalonia.exe"), Path.Combine(folder, "MFAAvalonia.exe"));
                Directory.CreateDirectory(Path.Combine(folder, "dotnet"));

                var launcher = Process.Start(new ProcessStartInfo("mono", Path.Combine(folder, "MaaCQ.exe")) { RedirectStandardOutput = true });
                // Output is read to the end before WaitForExit, so a full pipe cannot block the
                // child while the test waits.
                var output = launcher.StandardOutput.ReadToEnd();
                launcher.WaitForExit();

                Assert.Equal(0, launcher.ExitCode);
                Assert.Equal($"MFAAvalonia stand-in: working directory {folder}, DOTNET_ROOT {Path.Combine(folder, "dotnet")}, DOTNET_MULTILEVEL_LOOKUP 0", output.Trim());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
