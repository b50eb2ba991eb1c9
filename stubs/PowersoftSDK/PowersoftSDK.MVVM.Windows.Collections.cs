// Stand-in for the vendor SDK namespace PowersoftSDK.MVVM.Windows.Collections, which can't be had: only the members this project calls.
using System.Collections.ObjectModel;
using Caliburn.Micro;
using PowersoftSDK.Collections.Threading;
using PowersoftSDK.Collections.ObjectModel;

namespace PowersoftSDK.MVVM.Windows.Collections;

public class ReadOnlyCaliburnBindableCollection<T> : ReadOnlyObservableCollection<T>, IReadOnlyObservableList<T>
{
    public ReadOnlyCaliburnBindableCollection(BindableCollection<T> collection) : base(collection) { }
}

public class SimpleReadOnlyObservableCollection<T> : ReadOnlyObservableCollection<T>
{
    public SimpleReadOnlyObservableCollection(ObservableCollection<T> collection) : base(collection) { }
}

public static class CollectionExtensions
{
    public static SimpleReadOnlyObservableCollection<T> AsReadOnlyBindable<T>(this ThreadSafeObservableCollection<T> collection) => new(collection);
}
