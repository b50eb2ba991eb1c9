// Stand-in for the vendor SDK's PowersoftSDK.Windows assembly, which can't be had: the application base that App.xaml names.
using System.Windows;

namespace PowersoftSDK.Windows.InstanceAware
{
    /// <summary>A WPF application that identifies its running instance by a number.</summary>
    public class InstanceAwareApplication : Application
    {
        public InstanceAwareApplication(uint instanceId)
        {
            InstanceId = instanceId;
        }

        public uint InstanceId { get; }
    }
}
