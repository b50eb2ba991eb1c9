// Stand-in for the vendor SDK namespace PowersoftSDK.Collections.ObjectModel, which can't be had: only the members this project calls.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace PowersoftSDK.Collections.ObjectModel;

public interface IReadOnlyObservableList<out T> : IReadOnlyList<T>, INotifyCollectionChanged { }
