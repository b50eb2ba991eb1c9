// Stand-in for the vendor SDK namespace PowersoftSDK.Diagnostics.Exceptions, which can't be had: only the members this project calls.
using System;

namespace PowersoftSDK.Diagnostics.Exceptions;

public interface IExceptionHandler { void SignalHandledException(Exception exception); }
