/*
 * Describes a step that waits for a device to reboot. It stores a timeout in milliseconds, the
 * plugin host and an optional action, and passes them to WaitDeviceRebootMacroActionToken. The
 * step name shows the timeout as minutes:seconds.
 */
using System;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetFirmware
{
    public class WaitDeviceRebootMacroAction : DeviceMacroAction
    {
        private Action? m_action;
        private IAudioPluginHost m_host;

        public WaitDeviceRebootMacroAction(IAudioPluginHost host, DeviceViewModel device, uint moduleId, int timeout, Action? action = null, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) 
            : base(device, moduleId, isSupportedBy, canExecute)
        {
            m_host = host;
            var name = $"Waiting Reboot for {msToHuman(timeout)}";
            m_Name = name;
            m_action = action;
            m_Description = name;
            TimeOut = timeout;
        }

        /// <summary>
        /// Only the minutes and seconds fields are formatted. For example, 90000 ms gives "01:30",
        /// and 3900000 ms (1 h 5 min) gives "05:00" because the hours are dropped.
        /// </summary>
        private static string msToHuman(int timeout)
        {
            var t = TimeSpan.FromMilliseconds(timeout);
            return $"{t.Minutes:D2}:{t.Seconds:D2}";
        }

        public int TimeOut { get; private set; }

        /// <summary>
        /// The token reads the host through this property to toggle the audio system's probing.
        /// </summary>
        public IAudioPluginHost Host => m_host;

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new WaitDeviceRebootMacroActionToken(this, m_action, macro);
        }
    }
}
