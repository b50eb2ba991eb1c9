// Stand-in for the vendor SDK namespace PowersoftSDK.Events, which can't be had: only the members this project calls.
using System;

namespace PowersoftSDK.Events;

public class EventArgsWrapper<T> : EventArgs
{
    public EventArgsWrapper(T value) { Value = value; }
    public T Value { get; }
}

public class CancellableEventArgsWrapper<T> : EventArgsWrapper<T>
{
    public CancellableEventArgsWrapper(T value) : base(value) { }
    public bool Cancel { get; set; }
}
