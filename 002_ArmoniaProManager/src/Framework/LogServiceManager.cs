using PowersoftSDK.Diagnostics.Logging;
using System;
using ArmoniaProManager.Properties;
using System.IO;

namespace ArmoniaProManager.Framework
{
    /// <summary>
    /// Mediates the log service that runs behind the scene. Implements a singleton pattern to make sure that the log is not locked by multiple instances.
    /// Some critical parts of the software are not wrapped in a view model, and therefore at the moment they cannot access the log in a fashion
    /// other than this. This class is hardly coupled with PowersoftSDK.Diagnostics.Logging.SimpleLogService, for which it acts as a mediator.
    /// </summary>
    public static class LogServiceManager
    {
        public static SimpleLogService LogService { get; set; }
        
        private const string PROMANAGER_APPDATA_PATH = "Contoso\\ProManagerPlus{0}";

        static LogServiceManager()
        {
            string isDev = string.Empty;
            LogMessageFilter logFilter = LogMessageFilter.Core | LogMessageFilter.Error | LogMessageFilter.Event | LogMessageFilter.Warning;

#if DEBUG
            isDev = "Dev";
#endif

            string basePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), string.Format(PROMANAGER_APPDATA_PATH, isDev));
            string logPath = Path.Combine(basePath, PowersoftSDK.IO.Path.EnsureFileName(Settings.Default.LogDirectory, "Log"));

            if (File.Exists(Path.Combine(logPath, "p0w3r")))
                logFilter = (LogMessageFilter)((byte)Settings.Default.GlobalLogFilter);

            LogService = new SimpleLogService(logPath, PowersoftSDK.IO.Path.EnsureFileName(Settings.Default.GeneralLogFilename, "general.log"), Settings.Default.LogCompressionThreshold) { GlobalFilter = logFilter };
        }
    }
}
