/*
 * Packs a preset load protection record into 16 bytes and sends it to a device module with the
 * Adau SetPresetLoadProtection command. The record holds five ASCII bytes of restriction text
 * followed by two four-byte serial numbers. DSPL devices skip the command and succeed at once.
 */
using System;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.Common.Adau.Commands;
using PowersoftSDK.ArmoniaProMan.Common.Enum;
using PowersoftSDK.Entities;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetDiscovery
{
    public class SetPresetLoadProtectionMacroAction : DeviceMacroAction
    {
        public byte[] PresetLoadProtection { get; private set; }

        /// <summary>
        /// This overload stores zero for both serial numbers.
        /// </summary>
        public SetPresetLoadProtectionMacroAction(DeviceViewModel device, uint moduleId, string vendorRestriction, string baseRestriction,
            MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) :
            this(device, moduleId, vendorRestriction, baseRestriction, 0, 0, isSupportedBy, canExecute)
        { }

        public SetPresetLoadProtectionMacroAction(DeviceViewModel device, uint moduleId, string vendorRestriction, string baseRestriction, uint serialNumber, uint vendorSerialNumber,
            MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null)
            : base(device, moduleId, isSupportedBy, canExecute)
        {
            string desc = "Setting Preset load protection";

            m_Name = desc;
            m_Description = desc;
            // Layout: bytes 0–4 hold text, 5–8 serialNumber, 9–12 vendorSerialNumber, and 13–15
            // stay zero. The text is vendor + '|' + base + "SN", and only its first five bytes are
            // copied: e.g. "A" and "B" give "A|BSN", while "AB" and "C" give "AB|CS". Text shorter
            // than five bytes makes BlockCopy throw ArgumentException. BitConverter writes in the
            // machine's byte order.
            PresetLoadProtection = new byte[16];
            // Metto '|' come divisore perchè non può essere messo nella stringa del vendor e del CompanyIdentifier
            Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(string.Format("{0}|{1}SN", vendorRestriction, baseRestriction)), 0, PresetLoadProtection, 0, 5); // sono 5byte [V|B|SN]
            Buffer.BlockCopy(BitConverter.GetBytes(serialNumber), 0, PresetLoadProtection ,5, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(vendorSerialNumber), 0, PresetLoadProtection, 9, 4);
            m_FaultStep = (FaultStep) 16;
        }

        private string PadToLength(string presetLoadProtection)
        {
            return presetLoadProtection.PadRight(16, '\0');
        }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SetPresetLoadProtectionMacroActionToken(this, macro);
        }
    }

    public class SetPresetLoadProtectionMacroActionToken : CommandMacroActionToken<SetPresetLoadProtection>
    {
        public uint ModuleId { get; private set; }
        public byte[] PresetLoadProtection { get; private set; }
        private DspType m_dspType;

        public SetPresetLoadProtectionMacroActionToken(DeviceMacroAction action, Macro macro) : base(action, macro)
        {
            SetPresetLoadProtectionMacroAction presetLoadProtectionMacroAction = action as SetPresetLoadProtectionMacroAction;
            ModuleId = presetLoadProtectionMacroAction.ModuleId;
            PresetLoadProtection = presetLoadProtectionMacroAction.PresetLoadProtection;
            m_dspType = action.Device.DspType;
        }

        /// <summary>
        /// For DSPL, no command is sent and success is signalled directly. Otherwise the 16 stored
        /// bytes go out with the module id.
        /// </summary>
        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            base.ExecuteCommand(actionArgs);
            RemoteEntity remoteEntity = actionArgs.Target as RemoteEntity;

            if (m_dspType != DspType.DSPL)
            {
                m_command = new SetPresetLoadProtection(ModuleId, PresetLoadProtection);
                remoteEntity.Execute(m_command);
            }
            else
            {
                SignalSuccess();
            }
        }
    }
}
