// Stand-in for the vendor SDK namespace Armonia.UI, which can't be had: only the members this project calls, and the sign-in box and cloud desync window the program opens.
using System.ComponentModel.Composition;
using Caliburn.Micro;

namespace Armonia.UI;

public interface IArmoniaWindowManager { }
public interface IPowersoftLoginBox { }
public interface IDesyncWindow : PowersoftSDK.UI.IAdvancedWindow { }
public interface IShareProjectBox { void SetStart(); }

public class PowersoftLoginBox : Screen, IPowersoftLoginBox
{
    [Export(typeof(PowersoftSDK.UI.CreatePowersoftLoginBox))]
    public static IPowersoftLoginBox Create() => new PowersoftLoginBox { DisplayName = "Sign in" };
}

public class DesyncWindow : Screen, IDesyncWindow
{
    public object Item { get; private set; }

    [Export(typeof(PowersoftSDK.UI.CreateDesyncCloudWindow))]
    public static IDesyncWindow Create(object item, string title) => new DesyncWindow { DisplayName = title, Item = item };
}
