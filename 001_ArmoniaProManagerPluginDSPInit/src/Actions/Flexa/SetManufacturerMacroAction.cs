/*
 * Writes a manufacturer ID and a model ID into a Mezzo device's memory map. The action keeps the
 * manufacturer ID and the model data. It passes the model's UniqueId to the token when the token
 * is created. The token sends one aggregated command of four raw writes: the unlock bytes, the
 * manufacturer ID, the model ID and a reboot byte. It then signals success right after dispatching
 * the command.
 */
using System;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Audio.Common.Commands.Raw;
using PowersoftSDK.Audio.Common.Flexa.Mezzo.MemoryMap;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;
using ArmoniaProManager.Plugin.DSPInit.Device;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Flexa
{
    public class SetManufacturerMacroAction : DeviceMacroAction
    {
        private readonly string m_manufacturerId;
        private readonly MezzoModelData m_settingsData;

        public SetManufacturerMacroAction(DeviceViewModel device, string manufacturerId, MezzoModelData settingsData) : base(device)
        {
            m_Description = m_Name = "Set Manufacturer Data";
            m_manufacturerId = manufacturerId;
            m_settingsData = settingsData;
        }

        public override MacroActionToken CreateToken(Macro macro)
        {
            // UniqueId is read here, so a null settingsData throws when the token is created
            // rather than in the constructor.
            return new SetManufacturerMacroActionToken(this, macro, m_manufacturerId, m_settingsData.UniqueId);
        }
    }
    
    public class SetManufacturerMacroActionToken : MacroActionToken
    {
        private readonly string m_manufacturerId;
        private readonly string m_modelId;
        public SetManufacturerMacroActionToken(MacroAction action, Macro macro, string manufacturerId, string modelId) : base(action, macro)
        {
            // Only device actions are accepted; any other action type throws
            // InvalidOperationException.
            if(!(action is DeviceMacroAction))
            {
                throw new InvalidOperationException();
            }
            m_manufacturerId = manufacturerId;
            m_modelId = modelId;
        }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            // The writes to the read-only info area follow the unlock write, and the reboot write
            // comes last, so the restart is requested only after both strings have been sent.
            AggregatedCommand command = new AggregatedCommand(
                new WriteRawByteArrayArea(new byte[] { 0xFB, 0x94, 0x05, 0x16 }, MezzoMemoryMap.Map.UnlockWriteInfoParams.UnlockWriteInfo),
                new WriteRawStringArea(m_manufacturerId, MezzoMemoryMap.Map.Info.ReadOnlyAreaDataStruct.ManufacturerID),
                new WriteRawStringArea(m_modelId, MezzoMemoryMap.Map.Info.ReadOnlyAreaDataStruct.ManufacturerModel),
                new WriteRawByteArea(0xAC, MezzoMemoryMap.Map.SystemReboot.SystemReboot)
                );
            ((RemoteEntity)actionArgs.Target).Execute(command);
            // No result from Execute is checked here, so success means only that the command was
            // dispatched.
            SignalSuccess();
        }
        /// <summary>
        /// The step completes inside OnExecute, so abort, pause and reset have nothing to undo.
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
