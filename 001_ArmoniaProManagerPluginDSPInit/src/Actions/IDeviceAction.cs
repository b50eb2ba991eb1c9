/*
 * Contract exposing the device an action targets and the action's name.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;

namespace ArmoniaProManager.Plugin.DSPInit.Actions
{
    public interface IDeviceAction
    {
        DeviceViewModel Device { get; }
        string Name { get; }
    }
}
