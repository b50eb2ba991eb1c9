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
