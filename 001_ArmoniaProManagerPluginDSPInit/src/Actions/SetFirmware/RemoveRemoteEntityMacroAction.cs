/*
 * A macro step that drops other entries for the same device from an audio system. Every remote
 * entity that shares the target's communication id but has a different unique id is removed
 * through the communication manager. The action holds the audio system, and its token copies it at
 * creation. The token signals success once the removal loop finishes.
 */
using System.Linq;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetFirmware
{
    public class RemoveRemoteEntityMacroAction : DeviceMacroAction
    {
        public RemoveRemoteEntityMacroAction(DeviceViewModel device, AudioSystem audioSystem, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null)
            : base(device, 0, isSupportedBy, canExecute)
        {
            var name = "Remove stale modules of the device";
            m_Name = name;
            m_Description = name;
            CurrentAudioSystem = audioSystem;
        }

        public AudioSystem CurrentAudioSystem { get; private set; }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new RemoveRemoteEntityMacroActionToken(this, macro);
        }
    }

    public class RemoveRemoteEntityMacroActionToken : MacroActionToken
    {
        public RemoveRemoteEntityMacroActionToken(RemoveRemoteEntityMacroAction action, Macro macro) : base(action, macro)
        {
            CurrentAudioSystem = action.CurrentAudioSystem;
        }

        public AudioSystem CurrentAudioSystem { get; private set; }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            RemoveOthers(CurrentAudioSystem, (RemoteEntity)actionArgs.Target);
            SignalSuccess();
        }

        // Removes the other remote entities found at the address of this device.
        internal static void RemoveOthers(AudioSystem audioSystem, RemoteEntity remote)
        {
            // The matches are copied to a list before any removal, so the loop does not enumerate
            // RemoteEntities while entities are being removed.
            foreach (var toRemove in audioSystem.RemoteEntities
                        .Where(x => (x.UniqueId != remote.UniqueId) && (x.CommunicationId == remote.CommunicationId))
                        .ToList())
            {
                // The target itself is excluded by its unique id; e.g. with the target and two
                // other entries on its communication id, this runs twice and the target stays.
                audioSystem.CommunicationManager.RemoveRemoteEntity(toRemove.UniqueId, false);
            }
        }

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
