/*
 * Applies a PAM file's status tree to a live device and reports the result through the token's
 * success and failure signals. OnExecute links the target to an entity in the audio system,
 * imports the file and waits for the entity to be ready. It then checks that the file's model fits
 * the device, patches the lock password and family id entries, and writes the status. Finally it
 * subscribes to the entity's initialization and realign events and restarts the link, so the event
 * handlers finish the token later. Both outcomes remove the entity from the audio system.
 */
using PowersoftSDK.Audio.Common.Adau;
using System;
using System.Collections.Generic;
using System.Linq;
using PowersoftSDK.Macroing;
using PowersoftSDK.Entities;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Network;
using Caliburn.Micro;
using PowersoftSDK.Audio.Models.Adau;
using PowersoftSDK.Audio.Entities.Status;
using System.Threading;
using System.Diagnostics;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.ArmoniaProMan.Common.Helpers;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Entities.Components.Generic;
using LogManager = PowersoftSDK.Diagnostics.Logging.LogManager;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset
{
    public class LoadPamMacroActionToken : MacroActionToken
    {
        /// <summary>
        /// Registry key stripped from every level of the status tree when the file belongs to a
        /// custom model based on the device's model.
        /// </summary>
        private const String DEVICE_FAMILY_ID_KEY = "DeviceFamilyId";

        public String PamPath { get; private set; }
        public AudioSystem CurrentAudioSystem { get; private set; }


        private void log(String message)
        {
            LogManager.Write(LogMessageType.INFO, "[LoadPamMacroAction] - " + message);
        }

        public LoadPamMacroActionToken(LoadPamMacroAction action, Macro macro) 
            : base(action, macro)
        {
            PamPath = action.PamPath;
            CurrentAudioSystem = action.CurrentAudioSystem;
        }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            RemoteEntity remote = actionArgs.Target as RemoteEntity;
            // Reuses the entity already linked to this remote device. If there is none,
            // AddAndLinkEntity fills entity through ref, and a false return fails the token before
            // any entity exists, so nothing is removed.
            RemoteableEntity entity = CurrentAudioSystem.Entities.OfType<RemoteableEntity>().FirstOrDefault(x => x.LinkId == remote.UniqueId);
            if (entity == null && !CurrentAudioSystem.AddAndLinkEntity(remote.UniqueId, ref entity))
            {
                SignalFailure();
                return;
            }
            AudioSystemStatusEntity status = null;

            var isPamOpened = false;
            try
            {
                // An exception thrown by the import is treated the same as a false return.
                isPamOpened = ArmoniaPamHelper.Import(PamPath, out status);
            }
            catch (Exception)
            {

            }
            if (!isPamOpened)
            {
                failure(entity);
                return;
            }
            // Polls at most 20 times with 6 seconds between checks, giving the entity about 120
            // seconds to become idle, finish initializing and have an active link.
            int tentativesLeft = 20;
            // wait for communication manager start on device
            while (entity.IsBusy || entity.IsInitializing || !entity.IsLinkActive)
            {
                if (tentativesLeft > 0)
                {
                    tentativesLeft--;
                    Thread.Sleep(TimeSpan.FromSeconds(6));
                    continue;
                }
                failure(entity);
                return;
            }
   
            if (!entity.IsSuccesfullyInizialized)
            {
                failure(entity);
                return;
            }
            // True when the settings hold a custom model whose id equals the file's model id and
            // which is based on this device's model.
            Boolean mustInjectFamilyId = SettingsManager.Istance.GetCustomModels().FirstOrDefault(p => p.UniqueId.Equals(status.ModelId) && p.BasedOn.Equals(entity.Model.UniqueId)) != null;
            Boolean isUpgradableModel = CurrentAudioSystem.ModelManager.TryGetModel(status.ModelId, out IEntityModel modelEntry) && modelEntry.DeviceFamily.ID == entity.Model.DeviceFamily.ID; 
            // Without such a custom model, the file's model must be known to the model manager and
            // be in the device's family, or the token fails.
            if(!mustInjectFamilyId)
            {
                if (!isUpgradableModel || modelEntry.DeviceFamily.ID != entity.Model.DeviceFamily.ID)
                {
                    failure(entity);
                    return;
                }
            }
            // Keeps the file's own lock password value to restore into EditableState after the
            // write. It is empty when the file has none or stores null.
            String lockPasswordEditableState = String.Empty;
            ILockableEntity ilockable = entity as ILockableEntity;
            if (ilockable != null)
            {
                // Keys are matched in lower case. The file's entry is replaced with, or created
                // from, the device's current remote lock password, so the status written carries
                // the device's password and not the file's.
                String lockPasswordName = ilockable.LockPassword.Name.ToLower();
                if(status.Status.Registry.ContainsKey(lockPasswordName))
                {
                    lockPasswordEditableState = status.Status.Registry[lockPasswordName]?.ToString() ?? "";
                    status.Status.Registry[lockPasswordName] = ilockable.LockPassword.RemoteState;
                }
                else
                {
                    status.Status.Registry.Add(lockPasswordName, ilockable.LockPassword.RemoteState);
                }
            }
            // For a custom model, every DeviceFamilyId entry is removed from the root status and
            // from each child status, recursively, before the write.
            if(mustInjectFamilyId)
            {
                removeFamilyIdFromStatus(status.Status);
                foreach (BaseStatus st in status.ChildrenStatus)
                {
                    removeFamilyIdFromStatus(st);
                }
            }

            // Writes the tree as the active state. A false return fails the token and removes the
            // entity.
            if (!entity.SetStatusTree(status, false, true, StatusOperation.SetActive))
            {
                log("SetStatusTree returns false. Action failed");
                failure(entity);
                return;
            }
            if (ilockable !=null)
            {
                ilockable.LockPassword.EditableState = lockPasswordEditableState;
            }
            // Checks once per second. Because count is compared before it is incremented, the loop
            // breaks on the 92nd pass, about 92 seconds, with count at 92.
            int timeout = 90;
            int count = 0;
            bool failed = false;
            while (entity.IsBusy)
            {
                // wait for entity to be completely updated with new device data
                Thread.Sleep(TimeSpan.FromSeconds(1));

                if (count++ > timeout)
                {
                    failed = true;
                    break;
                }
            }
            log(string.Format("Device took {0} seconds to be idle", count));
            if (failed)
            {
                // the device is still busy processing the new status
                // macro fails by now (and more actions will be executed on the device anyway).
                log("Device initialization failed");
             
                failure(entity);
                return;
            }
              // Fixed five-second pause after the entity goes idle and before the link is
              // restarted.
              Thread.Sleep(5000);
          
            // Handlers are attached before the link is paused and resumed, so the initialization
            // that follows the resume is seen. OnExecute returns without signalling.
            entity.DesynchronizationHandler = OnEntityDesynchronized;
            entity.InitializationSucceeded += entity_InitializationSucceeded;
            entity.InitializationAborted += entity_InitializationAborted;
            entity.RealignAborted += entity_RealignAborted;
            entity.RealignSucceeded += entity_RealignSucceeded;
            entity.PauseCommunicationLink();
            entity.ResumeCommunicationLink(false, true);
        }

        /// <summary>
        /// Leaves the handlers attached and restarts the link again, so a realign is followed by
        /// another initialization that the other handlers finish.
        /// </summary>
        private void entity_RealignSucceeded(object sender, RealignSucceededEventArgs e)
        {
            SynchronizableEntity entity = sender as SynchronizableEntity;
            if (entity == null) return;
            log($"RealignSucceeded on device {entity.CommunicationId}, let to start and stop communication manager again");
            entity.PauseCommunicationLink();
            entity.ResumeCommunicationLink(false, true);
        }

        /// <summary>
        /// Detaches every handler, logs the current stack trace and fails the token, which also
        /// removes the entity.
        /// </summary>
        void entity_RealignAborted(object sender, RealignAbortedEventArgs e)
        {
            SynchronizableEntity entity = sender as SynchronizableEntity;
            if (entity == null) return;
            detachHandlers(entity);
            StackTrace strace = new StackTrace();
            log($"Realign Aborted on device '{entity.CommunicationId}'");
            log($"Trace:\n{strace}");
            failure(entity);
        }
        /// <summary>
        /// Waits 100 ms, then forces synchronization. This handler stays registered until
        /// detachHandlers clears it.
        /// </summary>
        private void OnEntityDesynchronized(object sender, DesynchronizedEventArgs args)
        {
            SynchronizableEntity entity = sender as SynchronizableEntity;
            if (entity == null) return;
            log($"OnEntityDesynchronized on device '{entity.CommunicationId}', force EditableState");
            Thread.Sleep(100);
            entity.ForceSynchronization(true);
           
        }
        void entity_InitializationAborted(object sender, InitializationAbortedEventArgs e)
        {
            RemoteableEntity entity = sender as RemoteableEntity;
            if (entity == null) return;
            detachHandlers(entity);
            String id = entity.CommunicationId;
            log($"InitializationAborted on device '{id}', Initialization failed");
   
            failure(entity);
        }

        /// <summary>
        /// Undoes the subscriptions made at the end of OnExecute, so later events from the entity
        /// no longer reach this token.
        /// </summary>
        private void detachHandlers(RemoteableEntity entity)
        {
            entity.InitializationSucceeded -= entity_InitializationSucceeded;
            entity.InitializationAborted -= entity_InitializationAborted;
            entity.RealignSucceeded -= entity_RealignSucceeded;
            entity.RealignAborted -= entity_RealignAborted;
            entity.DesynchronizationHandler = null;
        }

        /// <summary>
        /// Common failure exit once an entity exists: it removes the entity from the audio system,
        /// then signals failure.
        /// </summary>
        private void failure(RemoteableEntity entity)
        {
            String id = entity.CommunicationId;
            log($"Removing device '{id}' from audiosistem");
            CurrentAudioSystem.RemoveEntity(entity);
            log($"Removed device '{id}' from audiosistem");
           
            SignalFailure();
        }

        /// <summary>
        /// An initialization marked as coming from a desynchronization is ignored and the handlers
        /// stay attached. Only a regular one detaches the handlers, removes the entity and signals
        /// success.
        /// </summary>
        void entity_InitializationSucceeded(object sender, InitializationSucceededEventArgs e)
        {
            RemoteableEntity entity = sender as RemoteableEntity;
            if (entity == null || e.WasDesynchronized) return;
            detachHandlers(entity);
            String id = entity.CommunicationId;
            log($"InitializationSucceeded on device '{id}', Initialization succeded");
            log($"Removing device '{id}' from audiosystem");
            CurrentAudioSystem.RemoveEntity(entity);
            log($"Removed device '{id}' from audiosystem");

            SignalSuccess();
        }

        /// <summary>
        /// Removes the key at this level, then recurses into every registry value that is itself a
        /// BaseStatus.
        /// </summary>
        private void removeFamilyIdFromStatus(BaseStatus status)
        {
            status.Registry.Remove(DEVICE_FAMILY_ID_KEY);
            foreach (BaseStatus st in status.Registry.Values.OfType<BaseStatus>())
            {
                removeFamilyIdFromStatus(st);
            }
        }

        /// <summary>
        /// Abort, pause and reset do nothing, so the handlers and the entity stay as they are.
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
