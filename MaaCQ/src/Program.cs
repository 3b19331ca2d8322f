/*
 * Starts MFAAvalonia.exe from this program's own folder, pointing it at the dotnet runtime folder
 * shipped beside it. Both must exist first; otherwise a message box shows and the exit code is 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

internal static class Program
{
    [STAThread]
    private static int Main()
    {
        var baseDir = AppDomain.CurrentDomain.BaseDirectory;
        var appPath = Path.Combine(baseDir, "MFAAvalonia.exe");
        var dotnetRoot = Path.Combine(baseDir, "dotnet");

        if (!File.Exists(appPath))
        {
            MessageBox.Show("找不到 MFAAvalonia.exe，请把程序放在解压后的 MaaCQ 目录中运行。", "MaaCQ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 1;
        }

        if (!Directory.Exists(dotnetRoot))
        {
            MessageBox.Show("找不到 dotnet 运行时目录，安装包不完整，请重新解压。", "MaaCQ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 1;
        }

        // UseShellExecute must be false for the EnvironmentVariables set below to reach the child
        // process.
        var startInfo = new ProcessStartInfo(appPath)
        {
            WorkingDirectory = baseDir,
            UseShellExecute = false
        };
        startInfo.EnvironmentVariables["DOTNET_ROOT"] = dotnetRoot;
        // A value of 0 keeps the runtime search to the bundled folder rather than machine-wide
        // installs.
        startInfo.EnvironmentVariables["DOTNET_MULTILEVEL_LOOKUP"] = "0";

        try
        {
            // The launcher does not wait for the child; exit code 0 only means the process
            // started.
            Process.Start(startInfo);
            return 0;
        }
        catch (Exception ex)
        {
            MessageBox.Show("启动失败：" + ex.Message, "MaaCQ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 1;
        }
    }
}
