/*
 * Macro action that checks the device's spare-area validation header with a
 * GetSpareAreaValidationHeaderCommand. Through its token, it can fall back to emptying the spare
 * area.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using IPALProtocol.Commands;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.IPAL
{
    public class ValidateSpareAreaMacroAction : GenericCommandMacroAction<GetSpareAreaValidationHeaderCommand>
    {
        public ValidateSpareAreaMacroAction(DeviceViewModel device, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null)
            : base(device, new GetSpareAreaValidationHeaderCommand(), "Validate configuaration", isSupportedBy, canExecute)
        {
        }

        #region Methods

        public override MacroActionToken CreateToken(Macro macro)
        {
            // Copies the action's minimum completion interval and retry limit onto each new token,
            // so every run uses the same limits.
            return new ValidateSpareAreaMacroActionToken(this, Command, macro) { MinCompletionInterval = MinSuccessIntervall, MaxRetry = MaxRetries };
        }

        #endregion Methods
    }
}
