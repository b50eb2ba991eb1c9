/*
 * Sets up logging once, for a lazily created shared instance. It builds the log folder under the
 * roaming application data directory from the LogDirectory setting (default Log), creates the
 * folder, and adds one text file writer for the general log using the configured compression
 * threshold.
 */
using System;
using System.IO;
using ArmoniaProManager.Properties;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Diagnostics.Logging.Writers;

namespace ArmoniaProManager.Framework;

public class ProManagerLogWriterManager : LogWriterManager
{
	private static class Instancer
	{
		internal static readonly ProManagerLogWriterManager _Instance = new ProManagerLogWriterManager();
	}

	private const string PROMANAGER_APPDATA_PATH = "Powersoft\\ProManagerPlus{0}";

	public static ProManagerLogWriterManager Instance => Instancer._Instance;

	public int LogCompressionThreshold { get; protected set; }

	public string LogDirectory { get; protected set; }

	private ProManagerLogWriterManager()
	{
		// devSuffix stays empty, so the base folder is Powersoft\ProManagerPlus.
		string devSuffix = string.Empty;
		LogMessageFilter logMessageFilter = LogMessageFilter.HardwareError | LogMessageFilter.Error | LogMessageFilter.Warning | LogMessageFilter.Informational;
		string logPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), $"Powersoft\\ProManagerPlus{devSuffix}"), PowersoftSDK.IO.Path.EnsureFileName(Settings.Default.LogDirectory, "Log"));
		// A p0w3r file in the log folder replaces the default error, warning and informational
		// filter with the GlobalLogFilter setting, cast through ushort.
		if (File.Exists(Path.Combine(logPath, "p0w3r")))
		{
			logMessageFilter = (LogMessageFilter)(ushort)Settings.Default.GlobalLogFilter;
		}
		LogDirectory = logPath;
		PowersoftSDK.IO.Directory.Ensure(LogDirectory);
		string path = Path.Combine(LogDirectory, PowersoftSDK.IO.Path.EnsureFileName(Settings.Default.GeneralLogFilename, "general.log"));
		LogCompressionThreshold = Settings.Default.LogCompressionThreshold;
		base.GlobalFilter = logMessageFilter;
		Add(new TextFileLogWriter(path)
		{
			CompressionThreshold = LogCompressionThreshold
		});
	}
}
