// Stand-in for the vendor SDK namespace PowersoftSDK.MVVM.Windows.MessageBoxes, which can't be had: only the members this project calls.
using System.Windows;

namespace PowersoftSDK.MVVM.Windows.MessageBoxes;

public enum AdvancedMessageBoxButton { OK, YesNo }

public enum AdvancedMessageBoxResult { None, OK, Yes, No }

public interface IMessageBox { MessageBoxResult GetResult(); }

public interface IAdvancedMessageBox { AdvancedMessageBoxResult GetResult(); }
