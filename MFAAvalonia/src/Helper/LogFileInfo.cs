/*
 * Plain mutable record of a file's full name, relative path and line count.
 */
namespace MFAAvalonia.Helper;

/// <summary>
/// 日志文件信息
/// </summary>
public class LogFileInfo
{
    public string FullName { get; set; }
    public string RelativePath { get; set; }
    public int LineCount { get; set; }
}
