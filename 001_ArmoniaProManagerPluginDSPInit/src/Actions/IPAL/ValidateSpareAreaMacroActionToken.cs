/*
 * Token that first requests the spare-area validation header and, if that attempt fails, sends an
 * EmptySpareAreaCommand instead. Two flags record which commands have gone out. ExecuteCommand
 * reads them to pick the next step, and OnOperationInvokeFailed reads them to choose between
 * another pass and the base failure handling.
 */
using IPALProtocol.Commands;
using IPALProtocol.Operations;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.IPAL
{
    public class ValidateSpareAreaMacroActionToken : GenericCommandMacroActionToken<GetSpareAreaValidationHeaderCommand>
    {
        private bool m_getHeaderExecuted;
        private bool m_emptyExecuted;

        public ValidateSpareAreaMacroActionToken(DeviceMacroAction action, GetSpareAreaValidationHeaderCommand cmd, Macro macro)
            : base(action, cmd, macro)
        {
        }

        #region Methods

        protected override bool IsValidOperation(Operation o)
        {
            // Header results are matched by operation type, and empty-command results by their
            // command.
            return o is GetSpareAreaValidationHeaderOperation || o.Command is EmptySpareAreaCommand;
        }

        protected override bool IsReportAccept(Operation o)
        {
            var gssaho = o as GetSpareAreaValidationHeaderOperation;
            if (gssaho != null)
            {
                // A header reply counts as accepted only when it reports a valid header.
                return gssaho.IsHeaderValid;
            }
            return base.IsReportAccept(o);
        }

        /// <summary>
        /// Each call moves one step: first the header request, then the empty command, then failure
        /// on a third call.
        /// </summary>
        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            if (!m_getHeaderExecuted)
            {
                base.ExecuteCommand(actionArgs);
                m_getHeaderExecuted = true;
            }
            else if (!m_emptyExecuted)
            {
                ((RemoteEntity)actionArgs.Target).Execute(new EmptySpareAreaCommand());
                m_emptyExecuted = true;
            }
            else
            {
                SignalFailure();
            }
        }

        protected override void OnOperationInvokeFailed(MacroActionArgs actionArgs, Operation operation)
        {
            if (m_emptyExecuted)
            {
                base.OnOperationInvokeFailed(actionArgs, operation);
                return;
            }
            // Until the empty command has been sent, a failure runs OnExecute again instead of
            // failing.
            OnExecute(actionArgs);
        }

        #endregion Methods
    }
}
