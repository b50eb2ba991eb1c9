/*
 * Renames a Flexa device as a single synchronous macro step. A login command and a string write to
 * the "flexa.name" path are wrapped together in one login-conditioned command. That command is
 * sent and awaited for up to 60000 ms (60 s). The step fails if the send does not complete, if the
 * result is not an aggregated operation, or if any sub-operation in it is a ReportReject.
 */
using System;
using PowersoftSDK.Audio.Common.Commands;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Macroing;
using PowersoftSDK.Entities;
using PowersoftSDK.Audio.Common.Operations;
using PowersoftSDK.Network;
using System.Linq;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Flexa
{
    public class SetDefaultNameMacroActionToken : MacroActionToken
    {
        private const string LOGIN_USERNAME = "<username>";
        private const string LOGIN_PASSWORD = "<password>";
        private const string FLEXA_NAME_PATH = "flexa.name";

        private readonly string m_newName;

        public SetDefaultNameMacroActionToken(MacroAction action, Macro macro, string newName) : base(action, macro)
        {
            // Only device actions are accepted; any other action type makes construction throw
            // InvalidOperationException.
            if (!(action is DeviceMacroAction))
            {
                throw new InvalidOperationException();
            }
            m_newName = newName;
        }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            LoginConditionedCommand loginConditionedCommand = new LoginConditionedCommand(
                new LoginCommand(LOGIN_USERNAME, LOGIN_PASSWORD, null),
                new SetStringValue(m_newName, FLEXA_NAME_PATH)
                );
            Operation operation;
            // The checks short-circuit left to right, so the operation is inspected only after
            // ExecuteSync has returned true.
            if (!((RemoteEntity)actionArgs.Target).ExecuteSync(loginConditionedCommand, 60000, out operation)
                || !(operation is AggregatedOperation) || (operation as AggregatedOperation).GetAllSubOperations(false).OfType<ReportReject>().Any())
            {
                LogManager.WriteError("Cannot set name to flexa device");
                SignalFailure();
                return;
            }
            SignalSuccess();
        }
        
        /// <summary>
        /// All the work finishes inside OnExecute, so abort, pause and reset have no pending state
        /// to release.
        /// </summary>
        protected override void OnAborted()
        {

        }

        protected override void OnPaused()
        {
        }

        protected override void OnReset()
        {
        }
    }
}
