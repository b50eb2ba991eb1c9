// Stand-in for the vendor SDK namespace PowersoftSDK.Diagnostics.Logging, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using PowersoftSDK.Diagnostics.Logging.Writers;

namespace PowersoftSDK.Diagnostics.Logging;

public enum LogMessageType { Error = 2, Warning = 8, Information = 32, Verbose = 64, INFO = 128, Debug = 256 }

[Flags]
public enum LogMessageFilter : ushort { Core = 1, Error = 2, Event = 4, Warning = 8, HardwareError = 16, Informational = 32 }

public interface ILogWriter { void Write(LogMessageType type, string message); }

public interface ILogWriterManager
{
    LogMessageFilter GlobalFilter { get; }
    void Write(LogMessageType type, string message);
}

public class LogWriterManager : ILogWriterManager
{
    private readonly List<ILogWriter> m_writers = new();
    public static ILogWriterManager Current { get; set; }
    public LogMessageFilter GlobalFilter { get; protected set; } = LogMessageFilter.Error | LogMessageFilter.Warning | LogMessageFilter.Informational;
    public void Add(ILogWriter writer) { lock (m_writers) m_writers.Add(writer); }
    public void Write(LogMessageType type, string message)
    {
        if (((ushort)GlobalFilter & (ushort)type) == 0) return;
        lock (m_writers) foreach (var writer in m_writers) writer.Write(type, message);
    }
}

public class SimpleLogService : LogWriterManager
{
    public SimpleLogService(string directory, string fileName, int compressionThreshold)
    {
        IO.Directory.Ensure(directory);
        Add(new TextFileLogWriter(System.IO.Path.Combine(directory, fileName)) { CompressionThreshold = compressionThreshold });
    }
    public new LogMessageFilter GlobalFilter { get => base.GlobalFilter; set => base.GlobalFilter = value; }
}

public static class LogManager
{
    public static bool Allows(LogMessageType type) => LogWriterManager.Current is { } m && ((ushort)m.GlobalFilter & (ushort)type) != 0;
    public static void Write(LogMessageType type, string format, params object[] args)
    {
        if (Allows(type)) LogWriterManager.Current.Write(type, args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
    }
    public static void WriteError(string format, params object[] args) => Write(LogMessageType.Error, format, args);
    public static void WriteWarning(string format, params object[] args) => Write(LogMessageType.Warning, format, args);
    public static void WriteInformation(string format, params object[] args) => Write(LogMessageType.Information, format, args);
    public static void WriteTrace(string format, params object[] args) => Write(LogMessageType.Verbose, format, args);
}

public static class LogExtensions
{
    public static void LogAsError(this Exception exception) => LogManager.WriteError(exception.ToString());
}
