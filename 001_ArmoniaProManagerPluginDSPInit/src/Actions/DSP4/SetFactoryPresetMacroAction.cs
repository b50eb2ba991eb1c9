/*
 * Builds a macro step that loads a factory preset on a device. The action only carries the step's
 * name and description and creates a new token for each macro run. When the token runs, it sends a
 * copy-preset command only if the device's DSP type is DSPL. For any other DSP type it reports
 * success at once without sending anything. The token sets MaxRetry to 3.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Audio.Common.DSP4.Commands;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Entities;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.DSP4
{
    public class SetFactoryPresetMacroAction: DeviceMacroAction
    {
        public ParameterInfo ParameterInfo { get; private set; }

        public SetFactoryPresetMacroAction(DeviceViewModel device, uint moduleId, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) : base(device, moduleId, isSupportedBy, canExecute) 
        {
            var desc = "Loading factory preset";
            m_Name = desc;
            m_Description = desc;
        }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SetFactoryPresetMacroActionToken(this, macro);
        }
    }

    public class SetFactoryPresetMacroActionToken : CommandMacroActionToken<SetCopyPresetCommand>
    {
        private DspType m_dspType;
        public SetFactoryPresetMacroActionToken(DeviceMacroAction action, Macro macro) : base(action, macro)
        {
            // The DSP type is read once, when the token is created, so a later change on the
            // device does not affect this token.
            m_dspType = action.Device.DspType;
            MaxRetry = 3;
        }

        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            base.ExecuteCommand(actionArgs);
            var remoteEntity = (RemoteEntity)actionArgs.Target;
            // Devices that are not DSPL have no preset to load here, so the step succeeds
            // immediately and the macro moves on.
            if (m_dspType != DspType.DSPL)
            {
                SignalSuccess();
                return;
            }
            // The command goes into the inherited m_command field; unlike the branch above,
            // success is not signalled from this method.
            m_command = new SetCopyPresetCommand(255, 0);
            remoteEntity.Execute(m_command);
        }                
    }
}
