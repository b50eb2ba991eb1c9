// Stand-in for the vendor SDK namespace PowersoftSDK.Collections.Threading, which can't be had: only the members this project calls.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PowersoftSDK.Collections.Threading;

public interface IThreadSafeReadOnlyDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue> { }

public class ThreadSafeObservableDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue>, IThreadSafeReadOnlyDictionary<TKey, TValue> { }

// Changed and read from several threads: a change takes the lock, a reader walks a copy.
public class ThreadSafeObservableCollection<T> : ObservableCollection<T>, IEnumerable<T>
{
    private readonly object m_lock = new();

    protected override void InsertItem(int index, T item) { lock (m_lock) base.InsertItem(index, item); }
    protected override void RemoveItem(int index) { lock (m_lock) base.RemoveItem(index); }
    protected override void SetItem(int index, T item) { lock (m_lock) base.SetItem(index, item); }
    protected override void ClearItems() { lock (m_lock) base.ClearItems(); }

    public new IEnumerator<T> GetEnumerator()
    {
        lock (m_lock)
            return new List<T>(Items).GetEnumerator();
    }
}
