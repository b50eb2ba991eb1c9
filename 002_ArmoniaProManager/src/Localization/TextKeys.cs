/*
 * The keys of the program's texts in LocalizationTable.resx, one constant per key.
 */
namespace ArmoniaProManager.Localization
{
    /// <summary>
    /// Each value comes from nameof, so every key string equals its constant's identifier. Renaming
    /// a constant therefore changes the key it looks up, and the table entry must be renamed to
    /// match. Because these are const, their values are built into calling code at compile time.
    /// </summary>
    public static class TextKeys
    {
        /// <summary>
        /// The key strings are case-sensitive copies of the names, e.g. ApplicationCreationError.
        /// </summary>
        public const string ApplicationCreationError = nameof(ApplicationCreationError);
        public const string UnhandledApplicationException = nameof(UnhandledApplicationException);
        public const string UnhandledDispatcherExceptionFormat = nameof(UnhandledDispatcherExceptionFormat);
        public const string UnhandledAppDomainExceptionFormat = nameof(UnhandledAppDomainExceptionFormat);
        public const string UnhandledDragDropExceptionFormat = nameof(UnhandledDragDropExceptionFormat);
        public const string UnhandledOperationExceptionFormat = nameof(UnhandledOperationExceptionFormat);
        public const string RequestActionAfterDesynchronizationFormat = nameof(RequestActionAfterDesynchronizationFormat);
        public const string RealignCurrentStateUsingExpectedQuestion = nameof(RealignCurrentStateUsingExpectedQuestion);
        public const string DownloadCompleted = nameof(DownloadCompleted);
        public const string DownloadFailed = nameof(DownloadFailed);
        public const string DownloadFailedTitle = nameof(DownloadFailedTitle);
        public const string NewVersionAvailableDetailsFormat = nameof(NewVersionAvailableDetailsFormat);
        public const string NewVersionAvailableTitle = nameof(NewVersionAvailableTitle);
        public const string DownloadingFile = nameof(DownloadingFile);
        public const string AutoUpdateAborting = nameof(AutoUpdateAborting);
        public const string ExitQuestion = nameof(ExitQuestion);
        public const string AutoUpdateStarting = nameof(AutoUpdateStarting);
        public const string WindowSplashVersionFormat = nameof(WindowSplashVersionFormat);
        public const string WindowSplashRevisionFormat = nameof(WindowSplashRevisionFormat);
        /// <summary>
        /// The key keeps the underscore exactly as written, unlike its siblings.
        /// </summary>
        public const string WindowSplash_SubTitle = nameof(WindowSplash_SubTitle);
        public const string WindowSplashDescription = nameof(WindowSplashDescription);
        public const string WindowSplashCopyrightFormat = nameof(WindowSplashCopyrightFormat);
    }
}
