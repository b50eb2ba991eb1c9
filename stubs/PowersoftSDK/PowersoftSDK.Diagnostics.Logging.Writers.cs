// Stand-in for the vendor SDK namespace PowersoftSDK.Diagnostics.Logging.Writers, which can't be had: only the members this project calls.
using System;
using System.IO;
using System.IO.Compression;

namespace PowersoftSDK.Diagnostics.Logging.Writers;

public class TextFileLogWriter : ILogWriter
{
    private readonly object m_lock = new();
    public TextFileLogWriter(string path) { Path = path; }
    public string Path { get; }
    public int CompressionThreshold { get; set; }
    public void Write(LogMessageType type, string message)
    {
        lock (m_lock)
        {
            if (CompressionThreshold > 0 && File.Exists(Path) && new FileInfo(Path).Length >= CompressionThreshold)
            {
                using (var zip = ZipFile.Open($"{Path}.{DateTime.Now:yyyyMMddHHmmss}.zip", ZipArchiveMode.Create))
                    zip.CreateEntryFromFile(Path, System.IO.Path.GetFileName(Path));
                File.Delete(Path);
            }
            File.AppendAllText(Path, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{type}] {message}{Environment.NewLine}");
        }
    }
}
