/*
 * Process exit codes, one for each way the application can end.
 */
namespace ArmoniaProManager.Framework;

public enum ApplicationExitCodes
{
    /// <summary>
    /// Zero means a normal exit, and each nonzero value names one failure cause.
    /// </summary>
    NoError = 0,
    UnhandledApplicationException = 1,
    UnhandledDispatcherException = 2,
    DuplicatedApplicationRunning = 3,
    CannotCreateApplication = 4,
    UnhandledOperationExecuteException = 5,
    UnhandledAppDomainException = 6,
    UnhandledDragDropException = 7
}
