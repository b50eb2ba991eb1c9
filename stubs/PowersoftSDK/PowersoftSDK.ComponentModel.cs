// Stand-in for the vendor SDK namespace PowersoftSDK.ComponentModel, which can't be had: only the members this project calls.
using System;

namespace PowersoftSDK.ComponentModel;

public class ValueChangedEventArgs<T> : EventArgs
{
    public ValueChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
    public T OldValue { get; }
    public T NewValue { get; }
}

public class PropertyChangingEventArgs<T> : System.ComponentModel.PropertyChangingEventArgs
{
    public PropertyChangingEventArgs(string propertyName) : base(propertyName) { }
}
