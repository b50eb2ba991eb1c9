/*
 * Waits on a timer for a rebooted device and then signals success. On execute it resumes the audio
 * system's probing and records the target and start time. Without an action, a single timer fires
 * after TimeOut and the step succeeds. With an action, the first check comes after 30 seconds.
 * Each later check either ends the step, once the entity is connected or TimeOut has passed, or
 * starts the action on a task and re-arms the timer for 10 seconds. Ending, aborting or resetting
 * pauses probing again and disposes the timer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Entities;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetFirmware
{
    public class WaitDeviceRebootMacroActionToken : MacroActionToken
    {
        private DspType m_dspType;
        private DateTime m_startingDate;
        private RemoteEntity m_entity;
        private Action? m_action;
        private IAudioPluginHost m_host;

        public WaitDeviceRebootMacroActionToken(MacroAction action, Action? sysAction, Macro macro) 
            : base(action, macro)
        {
            var waitAction = action as WaitDeviceRebootMacroAction;

            TimeOut = waitAction.TimeOut;
            m_action = sysAction;
            m_dspType = waitAction.Device.DspType;
            m_host = waitAction.Host;
        }

        public int TimeOut { get; private set; }

        private Timer Timer { get; set; }

        protected override void OnAborted()
        {
            DisposeResources();
        }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            if (m_host.AudioSystem.ProbeIsPaused)
            {
                m_host.AudioSystem.ProbeIsPaused = false;
            }

            // The target is kept so that the timer callback can test its connection state later.
            m_entity = actionArgs.Target as RemoteEntity;
            m_startingDate = DateTime.Now;
            if (m_action is not null)
            {
                // This is a one-shot timer. The callback re-arms it itself, so a slow callback
                // never overlaps the next check.
                Timer = new Timer(TimerCallback, null, TimeSpan.FromSeconds(30), Timeout.InfiniteTimeSpan);
                return;
            }

            // In this path TimeOut is passed as a due time in milliseconds, with no repeat.
            Timer = new Timer(TimerCallback, null, TimeOut, Timeout.Infinite);
        }

        private void TimerCallback(object state)
        {
            // A callback that runs after DisposeResources has cleared Timer does nothing.
            if (Timer is not null)
            {
                if (m_action is not null)
                {
                    // The step succeeds even when the timeout passes without a connection. With
                    // TimeOut 60000, checks fall at about 30, 40, 50, 60 and 70 seconds, and the
                    // one at 70 seconds ends the wait, so the total can exceed TimeOut by up to 10
                    // seconds.
                    if (m_entity.IsConnected || DateTime.Now.Subtract(m_startingDate).TotalMilliseconds > TimeOut)
                    {
                        DisposeResources();
                        SignalSuccess();
                        return;
                    }

                    // The action runs on a separate task and is not awaited, so it can still be
                    // running when the next check happens.
                    Task.Factory.StartNew(m_action);
                    try
                    {
                        // Abort or reset can dispose the timer between the null check and this
                        // call, so ObjectDisposedException is swallowed.
                        Timer?.Change(TimeSpan.FromSeconds(10), Timeout.InfiniteTimeSpan);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
                else
                {
                    DisposeResources();
                    SignalSuccess();
                }
            }
        }

        protected override void OnPaused()
        {
        }

        protected override void OnReset()
        {
           DisposeResources();
        }

        private void DisposeResources()
        {
            // Probing is paused again whenever the wait ends, is aborted or is reset, which undoes
            // the resume done in OnExecute.
            m_host.AudioSystem.ProbeIsPaused = true;

            if (Timer != null)
            {
                Timer.Dispose();
                Timer = null;
            }
        }
    }
}
