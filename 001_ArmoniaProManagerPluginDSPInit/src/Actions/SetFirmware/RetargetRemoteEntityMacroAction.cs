/*
 * Makes sure the device's remote entity is connected, and re-binds it to a newly discovered entity
 * when it is not. The action stores the audio system and its token reads it back. On execute, the
 * token first looks for a connected entity with the same UniqueId and succeeds at once if it finds
 * one. Otherwise it removes the other entities for this device, runs discovery and waits. It then
 * takes the UniqueId and model of whatever connected entity answers at the same CommunicationId,
 * moves them onto the original entity, rediscovers it and polls until it connects.
 */
using System.Collections.Generic;
using System.Linq;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;
using System.Threading;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetFirmware
{
    public class RetargetRemoteEntityMacroAction : DeviceMacroAction
    {
        /// <summary>
        /// The module id is fixed at 0 because this step acts on the whole remote entity rather
        /// than on one module.
        /// </summary>
        public RetargetRemoteEntityMacroAction(DeviceViewModel device, AudioSystem audioSystem, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) 
            : base(device, 0, isSupportedBy, canExecute)
        {
            var name = "Prepare device for inizialization";
            m_Name = name;
            m_Description = name;
            CurrentAudioSystem = audioSystem;
        }

        public AudioSystem CurrentAudioSystem { get; private set; }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new RetargetRemoteEntityMacroActionToken(this, macro);
        }
    }

    public class RetargetRemoteEntityMacroActionToken : MacroActionToken
    {
        public RetargetRemoteEntityMacroActionToken(RetargetRemoteEntityMacroAction action, Macro macro) : base(action, macro)
        {
            CurrentAudioSystem = action.CurrentAudioSystem;
        }

        public AudioSystem CurrentAudioSystem { get; private set; }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            var remote = (RemoteEntity)actionArgs.Target;

            // The first check matches on UniqueId, so an entity that is already known and
            // connected needs no retargeting.
            var tmpEntity = CurrentAudioSystem.RemoteEntities.FirstOrDefault(x => x.UniqueId == remote.UniqueId);

            if (tmpEntity != null && tmpEntity.IsConnected)
            {
                SignalSuccess();
                return;
            }
            else
            {
                // remove all other remote entities 
                // related to this device 
                RemoveRemoteEntityMacroActionToken.RemoveOthers(CurrentAudioSystem, remote);

                CurrentAudioSystem.CommunicationManager.Discovery(new List<RemoteEntity>() { remote });
            }

            // This blocks the macro thread for 10 seconds so that discovery has time to find the
            // device before the lookup below.
            Thread.Sleep(10000);
            // This lookup matches on CommunicationId instead of UniqueId, so it also finds an
            // entity that came back with a different UniqueId.
            tmpEntity = CurrentAudioSystem.RemoteEntities.FirstOrDefault(x => x.IsConnected && x.CommunicationId == remote.CommunicationId);

            if (tmpEntity == null)
            {
                SignalFailure();
                return;
            }

            if (tmpEntity.Model != null)
            {
                remote.TryUpdateModelId(tmpEntity.Model.UniqueId);
            }
            
            // The discovered entity is removed before its UniqueId is moved to remote, so that
            // afterwards only remote holds that id in the audio system.
            CurrentAudioSystem.CommunicationManager.RemoveRemoteEntity(tmpEntity.UniqueId, false);

            if (!CurrentAudioSystem.CommunicationManager.TryUpdateRemoteEntityUniqueId(remote, tmpEntity.UniqueId))
            {
                SignalFailure();
                return;
            }

            CurrentAudioSystem.CommunicationManager.Discovery(new List<RemoteEntity>() { remote });

            // The connection is polled up to 10 times, 1 second apart, so this loop waits at most
            // about 10 seconds after rediscovery.
            for (int i = 0; i < 10; i++)
            {
                if (remote.IsConnected)
                    break;
                Thread.Sleep(1000);
            }

            if (!remote.IsConnected)
            {
                SignalFailure();
                return;
            }

            SignalSuccess();
        }

        /// <summary>
        /// Abort, pause and reset have nothing to release, and none of them interrupts a sleep that
        /// is already running.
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
