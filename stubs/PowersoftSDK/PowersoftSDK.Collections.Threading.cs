// Stand-in for the vendor SDK namespace PowersoftSDK.Collections.Threading, which can't be had: only the members this project calls.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PowersoftSDK.Collections.Threading;

public interface IThreadSafeReadOnlyDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue> { }

public class ThreadSafeObservableDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue>, IThreadSafeReadOnlyDictionary<TKey, TValue> { }

public class ThreadSafeObservableCollection<T> : ObservableCollection<T> { }
