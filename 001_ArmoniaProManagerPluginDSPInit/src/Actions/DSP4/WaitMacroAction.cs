/*
 * Provides a macro step that does nothing but wait. The action stores a timeout and a description,
 * and each token copies the timeout when it is created. On execute, the token starts a one-shot
 * timer. When the timer fires, the token signals success. Abort and reset dispose the timer, so a
 * wait that is still pending never reports success.
 */
using System;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.DSP4
{
    public class WaitMacroAction : DeviceMacroAction
    {
        public int TimeOut { get; private set; }

        public WaitMacroAction(DeviceViewModel device, int timeout, string description, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) : base(device, 0, isSupportedBy, canExecute) 
        {
            m_Name = description;
            m_Description = description;
            TimeOut = timeout;
        }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new WaitMacroActionToken(this, macro);
        }
    }

    public class WaitMacroActionToken: MacroActionToken
    {
        public int TimeOut { get; private set; }
        private System.Threading.Timer Timer { get; set; }

        public WaitMacroActionToken(MacroAction action, Macro macro): base(action, macro)
        {
            // The as-cast yields null for any other action type, and reading TimeOut then throws
            // NullReferenceException.
            var dspAction = action as WaitMacroAction;
            TimeOut = dspAction.TimeOut;
        }

        protected override void OnAborted()
        {
            DisposeResources();
        }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            // The due time is in milliseconds and the period is Infinite, so the callback runs
            // once on a thread-pool thread; for example, 5000 fires after 5 s, 0 fires at once,
            // and -1 never fires.
            Timer = new System.Threading.Timer(TimerCallback, null, TimeOut, System.Threading.Timeout.Infinite);
        }

        private void TimerCallback(Object state)
        {
            // If abort or reset has already cleared Timer, a callback that was already queued does
            // nothing instead of reporting success.
            if (Timer !=null)
            {
                DisposeResources();
                SignalSuccess();
            }
        }

        /// <summary>
        /// Pausing leaves the timer running, so the wait still completes on schedule.
        /// </summary>
        protected override void OnPaused()
        {
        }

        protected override void OnReset()
        {
            DisposeResources();
        }

        private void DisposeResources()
        {
            if (Timer != null)
            {
                Timer.Dispose();
                Timer = null;
            }                                                  
        }
    }
}
