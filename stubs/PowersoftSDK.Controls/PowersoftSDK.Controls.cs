// Stand-in for the vendor SDK namespace PowersoftSDK.Controls (assembly PowersoftSDK.Controls), which can't be had: only what ModelList.xaml names.
namespace PowersoftSDK.Controls;

public class PlainButton : System.Windows.Controls.Button
{
}
