// Stand-in for the vendor SDK namespace PowersoftSDK.Controls.DragDrop, which can't be had: only the members this project calls.
using System;

namespace PowersoftSDK.Controls.DragDrop;

public class UnhandledDragDropExceptionEventArgs : EventArgs
{
    public UnhandledDragDropExceptionEventArgs(Exception exception) { Exception = exception; }
    public Exception Exception { get; }
    public bool Handled { get; set; }
}

public static class DragDropManager
{
    public static event EventHandler<UnhandledDragDropExceptionEventArgs> UnhandledException;
}
