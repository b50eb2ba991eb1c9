/*
 * Updates a Flexa device's firmware as one asynchronous macro step. The token resolves the
 * device's model and creates an update handler from it. It then decrypts the firmware file and
 * starts the handler. Once the handler reports completion, the token finalizes the update. It then
 * polls discovery for the device every 15 s until the device raises Connected. After a further 10
 * s it signals success. A handler error fails the step, and failure or abort release the handler,
 * the timer and the event subscriptions.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.FirmwareUpdate;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;
using PowersoftSDK.Network.EventArguments;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace ArmoniaProManager.Plugin.DSPInit.Actions.Flexa
{
    public class UpdateFlexaFirmwareMacroAction : DeviceMacroAction
    {
        private readonly DeviceViewModel m_device;
        private readonly string m_firmwarePath;
        private readonly FirmwareInfo m_firmwareInfo;
        private readonly AudioSystem m_audioSystem;

        public UpdateFlexaFirmwareMacroAction(DeviceViewModel device, AudioSystem audioSystem, FirmwareInfo firmwareInfo, string firmwarePath) : base(device)
        {
            m_Description = m_Name = "Update firmware";
            m_device = device;
            m_firmwarePath = firmwarePath;
            m_firmwareInfo = firmwareInfo;
            m_audioSystem = audioSystem;
        }

        public override MacroActionToken CreateToken(Macro macro)
        {
            // The device's Entity is read now, so each token targets the entity the device has at
            // token creation.
            return new ConfigureDeviceMacroActionToken(this, macro, m_audioSystem, m_device.Entity, m_firmwareInfo, m_firmwarePath);
        }

        private class ConfigureDeviceMacroActionToken : MacroActionToken
        {
            /// <summary>
            /// Delay in milliseconds both before the first discovery attempt and between attempts.
            /// </summary>
            private const int DISCOVERY_POLL_TIME = 15000;
            /// <summary>
            /// Shared by the completion handler, the timer's own callback, the Connected handler
            /// and releaseUpdate; disposing it is what stops polling.
            /// </summary>
            private Timer m_checkIfInstallationIsSuccessfulTimer;
            /// <summary>
            /// Filled through the out parameter of decryptFirmware and passed to Start.
            /// </summary>
            private string m_decryptedFwPath;
            private readonly FirmwareInfo m_firmwareInfo;
            private readonly string m_fwPath;
            private IFirmwareUpdatableModel m_model;
            /// <summary>
            /// Replaced on each execution by createEntity, which detaches and disposes any previous
            /// handler first.
            /// </summary>
            private IFirmwareUpdateHandler m_updateHandler;
            private readonly RemoteEntity m_remoteEntity;
            private readonly AudioSystem m_audioSystem;

            public ConfigureDeviceMacroActionToken(MacroAction action, Macro macro, AudioSystem audioSystem, RemoteEntity entity, FirmwareInfo firmwareInfo, string fwPath)
                : base(action, macro)
            {
                m_remoteEntity = entity;
                m_fwPath = fwPath;
                m_firmwareInfo = firmwareInfo;
                m_audioSystem = audioSystem;
            }

            /// <summary>
            /// The overridden SignalFailure also runs releaseUpdate, so the handler and the timer
            /// are freed here as well.
            /// </summary>
            private void device_FirmwareUpdateError(object sender, FirmwareUpdatingErrorEventArgs e)
            {            
                LogManager.WriteInformation("[Flexa FW Update] device_FirmwareUpdateError");
                SignalFailure();
                LogManager.WriteInformation("[Flexa FW Update] Signal Failure");
            }

            private void device_FirmwareUpdateCompleted(object sender, FirmwareUpdateCompletedEventArgs e)
            {
                // Removing before adding keeps a repeated Completed event from attaching the
                // Connected handler twice.
                m_remoteEntity.Connected -= m_remoteEntity_Connected;
                m_remoteEntity.Connected += m_remoteEntity_Connected;
                LogManager.WriteInformation("[Flexa FW Update] FinalizeUpdate");
                m_updateHandler.Finalize(1);

                // This constructor leaves the timer unscheduled, with infinite due time and
                // period, so nothing runs until Change is called below.
                m_checkIfInstallationIsSuccessfulTimer = new Timer(userState =>
                {
                    LogManager.WriteInformation("[Flexa FW Update] Trying to discover remote entity");
                    // Discovery is requested only for this entity; polling ends only when the
                    // Connected handler or releaseUpdate disposes the timer.
                    m_audioSystem.CommunicationManager.Discovery(new List<RemoteEntity>() { m_remoteEntity });
                    try
                    {
                        // Each run re-arms the timer for one more shot; if another thread disposed
                        // it meanwhile, Change throws ObjectDisposedException, which ends polling.
                        m_checkIfInstallationIsSuccessfulTimer.Change(DISCOVERY_POLL_TIME, Timeout.Infinite);
                    }
                    catch (ObjectDisposedException)
                    {
                        LogManager.WriteInformation("[Flexa FW Update] Check installation timer has been disposed - trying from another thread");
                    }
                });


                try
                {
                    // Arms the first discovery run 15 s after completion; with no reconnect,
                    // attempts then repeat every 15 s.
                    m_checkIfInstallationIsSuccessfulTimer.Change(DISCOVERY_POLL_TIME, Timeout.Infinite);
                }
                catch (ObjectDisposedException)
                {
                    LogManager.WriteInformation("[Flexa FW Update] Check installation timer has been disposed");
                }
            }

            /// <summary>
            /// Only the first connection after completion counts: the handler unsubscribes itself,
            /// and the timer is disposed to stop discovery.
            /// </summary>
            private void m_remoteEntity_Connected(object sender, RemoteEntityConnectedEventArgs e)
            {
                m_remoteEntity.Connected -= m_remoteEntity_Connected;
                m_checkIfInstallationIsSuccessfulTimer.Dispose();
                LogManager.WriteInformation("[Flexa FW Update] check fw version");
                checkFWVersion();
            }
            /// <summary>
            /// Being async void, this returns at once to the event raiser; it only waits 10 s and
            /// then signals success.
            /// </summary>
            private async void checkFWVersion()
            {
                await Task.Delay(10000);
                LogManager.WriteInformation("[Flexa FW Update] Signal Success");
                SignalSuccess();
            }

            private bool decryptFirmware()
            {
                // Decryption uses the model's identifier, update type and encryption flag, so it
                // must run after createEntity has set m_model.
                return FirmwareUpdateHelper.DecryptFirmware(m_fwPath, m_model.FirmwareModelIdentifier, m_model.FirmwareUpdateType, m_model.IsFirmwareFileEncrypt, out m_decryptedFwPath);
            }

            protected override void OnAborted()
            {
                LogManager.WriteInformation("[Flexa FW Update] OnAborted called");
                releaseUpdate();
            }

            /// <summary>
            /// Safe to call at any stage: removing a handler that is not subscribed does nothing,
            /// and the timer and handler are checked for null. The handler field is not cleared
            /// after dispose.
            /// </summary>
            private void releaseUpdate()
            {
                m_remoteEntity.Connected -= m_remoteEntity_Connected;
                m_checkIfInstallationIsSuccessfulTimer?.Dispose();
                if (m_updateHandler != null)
                {
                    m_updateHandler.Completed -= device_FirmwareUpdateCompleted;
                    m_updateHandler.Error -= device_FirmwareUpdateError;
                    m_updateHandler.Dispose();
                }
            }

            private bool createEntity()
            {
                LogManager.WriteTrace("[Flexa FW Update] createEntity");
                // The standard models are tried first, then the custom ones, both looked up by the
                // entity's ModelId.
                var model = m_audioSystem.ModelManager.GetModel(m_remoteEntity.ModelId);
                if (model is null)
                {
                    LogManager.WriteInformation("[Flexa FW Update] model not found, trying to search it in custom models");
                    model = m_audioSystem.ModelManager.GetCustomModelBase(m_remoteEntity.ModelId);
                    if (model is null)
                    {
                        LogManager.WriteInformation("[Flexa FW Update] model is yet null, cannot do FW upgrade, return false");
                        return false;
                    }
                }
                // A model that cannot update firmware fails the step without creating a handler.
                m_model = model as IFirmwareUpdatableModel;
                if (m_model is null)
                {
                    LogManager.WriteInformation("[Flexa FW Update] model is is not IFirmwareUpdatableModel, return false");
                    return false;
                }

                // Detaching the old handler ensures that only the new handler's events reach this
                // token.
                if(m_updateHandler != null)
                {
                    m_updateHandler.Completed -= device_FirmwareUpdateCompleted;
                    m_updateHandler.Error -= device_FirmwareUpdateError;
                    m_updateHandler.Dispose();
                }
                m_updateHandler = m_model.CreateUpdateHandler(m_remoteEntity);
                if (m_updateHandler is null)
                {
                    LogManager.WriteInformation("[Flexa FW Update] model could not create an update handler, return false");
                    return false;
                }
                LogManager.WriteTrace("[Flexa FW Update] createEntity returns true");
                return true;
            }

            protected override void OnExecute(MacroActionArgs actionArgs)
            {
                // Model resolution comes first because decryption and handler events both depend
                // on it.
                if (!createEntity()) 
                {
                    LogManager.WriteInformation("[Flexa FW Update] cannot create entity, SignalFailure");
                    SignalFailure();
                    return;
                }

                if (!decryptFirmware())
                {
                    LogManager.WriteInformation("[Flexa FW Update] cannot decrypt firmware, SignalFailure");
                    SignalFailure();
                    return;
                }
                // Detaching before attaching keeps a re-executed token from receiving each event
                // twice.
                m_updateHandler.Completed -= device_FirmwareUpdateCompleted;
                m_updateHandler.Error -= device_FirmwareUpdateError;
                m_updateHandler.Completed += device_FirmwareUpdateCompleted;
                m_updateHandler.Error += device_FirmwareUpdateError;                
                m_updateHandler.Start(m_decryptedFwPath);
            }

            /// <summary>
            /// Pause and reset only log; an update in progress keeps running.
            /// </summary>
            protected override void OnPaused()
            {
                LogManager.WriteInformation("[Flexa FW Update] OnPaused called");
            }

            protected override void OnReset()
            {
                LogManager.WriteInformation("[Flexa FW Update] OnReset called");
            }

            /// <summary>
            /// Every failure path, including handler errors, frees resources after the base class
            /// records the failure.
            /// </summary>
            protected override void SignalFailure()
            {
                base.SignalFailure();
                releaseUpdate();
            }

            /// <summary>
            /// The timer is already disposed by the Connected handler on the normal path; here only
            /// the handler is detached and disposed.
            /// </summary>
            protected override void SignalSuccess(object result = null)
            {
                base.SignalSuccess(result);
                m_updateHandler.Completed -= device_FirmwareUpdateCompleted;
                m_updateHandler.Error -= device_FirmwareUpdateError;
                m_updateHandler.Dispose();
            }
        }
    }
}
