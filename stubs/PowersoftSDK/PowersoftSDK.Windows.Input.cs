// Stand-in for the vendor SDK namespace PowersoftSDK.Windows.Input, which can't be had: only the members this project calls.
using System;
using System.Windows.Input;

namespace PowersoftSDK.Windows.Input;

public static class CursorHandler
{
    private sealed class Restore : IDisposable
    {
        private readonly Cursor m_previous;
        public Restore(Cursor previous) { m_previous = previous; }
        public void Dispose() => Mouse.OverrideCursor = m_previous;
    }

    public static IDisposable SetCursor(Cursor cursor)
    {
        var restore = new Restore(Mouse.OverrideCursor);
        Mouse.OverrideCursor = cursor;
        return restore;
    }
}

public class DelegateCommand : ICommand
{
    private readonly Action m_execute;
    private readonly Func<bool> m_canExecute;

    public DelegateCommand(Action execute, Func<bool> canExecute = null)
    {
        m_execute = execute;
        m_canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter) => m_canExecute == null || m_canExecute();

    public void Execute(object parameter) => m_execute();

    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}
