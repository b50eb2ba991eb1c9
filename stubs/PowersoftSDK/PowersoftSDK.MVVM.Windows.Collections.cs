// Stand-in for the vendor SDK namespace PowersoftSDK.MVVM.Windows.Collections, which can't be had: only the members this project calls.
using System.Collections.ObjectModel;
using Caliburn.Micro;
using PowersoftSDK.Collections.ObjectModel;

namespace PowersoftSDK.MVVM.Windows.Collections;

public class ReadOnlyCaliburnBindableCollection<T> : ReadOnlyObservableCollection<T>, IReadOnlyObservableList<T>
{
    public ReadOnlyCaliburnBindableCollection(BindableCollection<T> collection) : base(collection) { }
}
