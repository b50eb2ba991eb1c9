/*
 * Builds and sends the firmware-update command when the macro step runs. The command type depends
 * on the device's DSP type: DSPL, ADAU and Katana commands carry the module id, while M_DRIVE and
 * IPAL commands carry the target's communication address. Katana firmware can first be decrypted,
 * after a device-specific number of leading bytes is dropped. A decryption failure is logged, the
 * step fails and nothing is sent to the device.
 */
using System;
using System.Linq;
using ArmoniaProManager.Plugin.DSPInit.Device;
using IPALProtocol.Commands;
using PowersoftSDK.Macroing;
using PowersoftSDK.Audio.Common.Adau.Commands;
using PowersoftSDK.Audio.Common.DSP4.Commands;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Entities;
using PowersoftSDK.Extensions;
using PowersoftSDK.Network;
using System.IO;
using PowersoftSDK.PrivateSecurity;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetFirmware
{
    public class SetFirmwareMacroActionToken<T> : CommandMacroActionToken<T> where T: Command
    {
        private readonly DspType m_dspType;
        private readonly DeviceViewModel m_device;

        public SetFirmwareMacroActionToken(DeviceMacroAction action, Macro macro) : base(action, macro)
        {
            // Module id and firmware bytes are copied from the creating SetFirmwareMacroAction
            // when the token is built.
            var setFirmwareAction = action as SetFirmwareMacroAction;

            ModuleId = setFirmwareAction.ModuleId;
            FirmwareData = setFirmwareAction.FirmwareData;
            m_device = action.Device;
            m_dspType = action.Device.DspType;
        }

        public uint ModuleId { get; private set; }

        public byte[] FirmwareData { get; private set; }

        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            // The base command step runs before the command is built and sent.
            base.ExecuteCommand(actionArgs);
            var remote = (RemoteEntity)actionArgs.Target;

            switch (m_dspType)
            {
                case DspType.DSPL:
                    // Convert.ChangeType returns the object unchanged only when it already is a T,
                    // which holds because CreateToken chose T from the same DSP type.
                    m_command = (T)Convert.ChangeType(new UpdateFirmware(FirmwareData, ""), typeof(T));
                    break;

                case DspType.Katana1250:
                case DspType.Katana1800:
                case DspType.Katana2500:
                case DspType.Katana3600:
                    if (m_device.DecryptFirmware)
                    {
                        try
                        {
                            // Leading bytes are dropped before decryption. For example, a skip
                            // count of 16 decrypts from index 16 to the end.
                            var encStream = new MemoryStream(FirmwareData.Skip(m_device.FirmwareBytesToSkipBeforeDecrypt).ToArray());
                            var rawStream = new MemoryStream();

                            Cypher.Decrypt(encStream, rawStream);

                            // The decrypted bytes replace FirmwareData, so the command below
                            // carries plain firmware.
                            FirmwareData = rawStream.ToArray();
                        }
                        catch (Exception e)
                        {
                            // A failed decryption ends the step here without sending any command
                            // to the device.
                            LogManager.WriteError("Invalid firmware for device {0}, Exception {1}", m_device.DspType, e.GetLogMessage());
                            this.SignalFailure();
                            return;
                        }
                    }

                    m_command = (T)Convert.ChangeType(new UpdateFirmwareCommand(FirmwareData, ModuleId), typeof(T));
                    break;

                case DspType.ADAU:
                    m_command = (T)Convert.ChangeType(new UpdateFirmwareCommand(FirmwareData, ModuleId), typeof(T));
                    break;
                case DspType.M_DRIVE:
                case DspType.IPAL:
                    // This protocol addresses the device by the string form of its communication
                    // address instead of a module id.
                    m_command = (T)Convert.ChangeType(new FirmwareUpdateCommand(FirmwareData, remote.CommunicationAddress.ToString()), typeof(T));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            remote.Execute(m_command);
        }
    }
}
