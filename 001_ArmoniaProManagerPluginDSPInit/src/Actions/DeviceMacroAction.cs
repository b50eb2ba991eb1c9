/*
 * Base for macro actions tied to one device and a module id, which defaults to 0. Both are fixed
 * at construction, and the two callbacks go straight to MacroAction.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Enum;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions
{
    public abstract class DeviceMacroAction : MacroAction, IDeviceAction
    {
        protected FaultStep m_FaultStep;

        protected DeviceMacroAction(DeviceViewModel device, uint moduleId = 0, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null)
            : base(isSupportedBy, canExecute)
        {
            Device = device;
            ModuleId = moduleId;
        }

        public DeviceViewModel Device { get; private set; }

        public uint ModuleId { get; private set; }
    }
}
