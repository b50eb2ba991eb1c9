/*
 * Builds a Loto preset for the device from a custom model and exports it as default.pam. Execution
 * finds the CustomModelsPlugin, picks the model whose UniqueId is the device ModelId followed by
 * the suffix, and creates a Flexa entity from it. The entity is then adjusted: source selection is
 * reset on non-Dante devices, input matrix weights are zeroed, and each output way gets its
 * overrides, gain, mode and bridging from the detailed configurations, followed by its labels. The
 * result is written under the user's application data folder and also stored on the device view
 * model.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.CustomModels;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Audio.Models.Flexa;
using PowersoftSDK.Audio.Models.Flexa.Helpers;
using PowersoftSDK.ArmoniaProMan.Common.Converters;
using PowersoftSDK.ArmoniaProMan.Common.Helpers;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Entities;
using PowersoftSDK.Entities.Components.Base;
using PowersoftSDK.Macroing;
using PowersoftSDK.Mathematics;
using PowersoftSDK.Plugins;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class ExportLotoDefaultPamMacroActionToken : MacroActionToken
    {
        #region Const

        const string LOTO_CUSTOM_PRESET_PATH = "default.pam";
        const string POWERSOFT_CUSTOM_MODELS_PRESET_PATH = @"Powersoft\ArmoniaPlus\Presets";

        #endregion

        #region Fields

        private DeviceViewModel m_device;

        private IAudioPluginHost m_host;
        private string m_uniqueId;
        private List<OutConfigurationDetailed> m_outConfigurationsDetaileds;
        private double m_globalSensitivity;

        #endregion

        #region Constructors

        /// <summary>
        /// Throws InvalidOperationException unless the action is a DeviceMacroAction, because the
        /// device is taken from it.
        /// </summary>
        public ExportLotoDefaultPamMacroActionToken(MacroAction action, Macro macro, string uniqueId, List<OutConfigurationDetailed> outConfigurationsDetaileds, double globalSensitivity) : base(action, macro)
        {
            DeviceMacroAction deviceMacroAction = action as DeviceMacroAction;
            if (deviceMacroAction == null)
            {
                throw new InvalidOperationException();
            }
            m_device = deviceMacroAction.Device;
            m_uniqueId = uniqueId;
            m_outConfigurationsDetaileds = outConfigurationsDetaileds;
            m_globalSensitivity = globalSensitivity;
            m_host = Caliburn.Micro.IoC.Get<IAudioPluginHost>();
        }

        #endregion

        #region Protected methods

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            // A missing plugin, no matching model, or an entity that is not a Flexa each signal
            // failure and return before anything is written to disk.
            CustomModelsPlugin customModelPlugin = PluginManager.ActivePlugins.OfType<CustomModelsPlugin>().FirstOrDefault();
            if (customModelPlugin == null)
            {
                SignalFailure();
                return;
            }
            // Ids are concatenated, e.g. ModelId "A1" with suffix "_L" matches UniqueId "A1_L".
            IEntityModel entityModel = customModelPlugin.Models.FirstOrDefault(m => m.UniqueId == m_device.ModelId + m_uniqueId);
            if (entityModel == null)
            {
                SignalFailure();
                return;
            }
            PowersoftSDK.Audio.Models.Flexa.Flexa flexa = entityModel.CreateEntity(Guid.NewGuid()) as PowersoftSDK.Audio.Models.Flexa.Flexa;
            if (flexa == null)
            {
                SignalFailure();
                return;
            }

            flexa.Name = "LOTO";
            flexa.GlobalSensitivity.EditableState = m_globalSensitivity;

            // For non-Dante devices, every source selector gets a fixed order: backup is off,
            // default priority is 0, and priority n points at source index n. Only the first
            // source slot is bound, to input source 0 of that line's global index, and every other
            // slot is cleared to null.
            if (!m_device.IsDante)
            {
                foreach (var priorities in flexa.InputSource.ProcessingLines.OfType<SourceSelectorSignalProcessingLine>())
                {
                    priorities.SourceSelector.BackupStrategyEnable.EditableState = false;
                    priorities.SourceSelector.DefaultPriority.EditableState = 0;
                    int sourceIndex = 0;
                    foreach (var priority in priorities.SourceSelector.Priorities)
                    {
                        priority.SourceIndex.EditableState = sourceIndex;
                        sourceIndex++;
                    }
                    foreach (var source in priorities.SourceSelector.Sources)
                    {
                        if(source == priorities.SourceSelector.FirstSource)
                        {
                            source.Source.EditableState = flexa.InputSource.GetSourceFromIndex(0, priorities.GlobalIndex);
                        } else
                        {
                            source.Source.EditableState = null;
                        }
                    }
                }
            }
            // Every input matrix link weight starts at 0.0 before the ways are configured.
            foreach (ISignalLink inputMatrixLink in flexa.InputMatrix.Inputs.SelectMany(i => i.Links))
            {
                inputMatrixLink.Weight.EditableState = 0.0;
            }
            bool ignoreCycle = false;
            // ignoreCycle skips the bridging step for the entry right after a bridged one, since
            // that way was used as the second half of the pair. Overrides, gain and VMeter
            // settings are still applied to it. The skipped entry is the Index + 1 way only when
            // the list is in index order.
            foreach (var value in m_outConfigurationsDetaileds)
            {
                foreach (var armoniaValue in value.ArmoniaValues)
                {
                    // Null override values keep the model's default. Numeric overrides must be
                    // boxed longs, because the double cast unboxes a long first, so a boxed int or
                    // double throws InvalidCastException. Flag overrides must be boxed bools. A
                    // key not listed throws ArgumentOutOfRangeException.
                    if (armoniaValue.Value != null)
                    {
                        switch (armoniaValue.Key)
                        {
                            case ArmoniaOverrideLotoEnum.MaxV:
                                flexa.Ways[value.Index].OverrideMaxVrms.EditableState = (double)(long)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.Vpeak:
                                flexa.Ways[value.Index].OverrideMaxVpeak.EditableState = (double)(long)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.ClipLimiter:
                                flexa.Ways[value.Index].OverrideMaxClipLimiter.EditableState = (double)(long)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.MaxArms:
                                flexa.Ways[value.Index].OverrideMaxArms.EditableState = (double)(long)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.MaxWavg:
                                flexa.Ways[value.Index].OverrideMaxWavg.EditableState = (double)(long)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.PowerMeter:
                                flexa.Ways[value.Index].SupportsPowerMeter.EditableState = (bool)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.CurrentMeter:
                                flexa.Ways[value.Index].SupportsCurrentMeter.EditableState = (bool)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.TruePowerLimiter:
                                flexa.Ways[value.Index].SupportsTruePowerLimiter.EditableState = (bool)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.CurrentLimiter:
                                flexa.Ways[value.Index].SupportsCurrentLimiter.EditableState = (bool)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.Damping:
                                flexa.Ways[value.Index].SupportsDamping.EditableState = (bool)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.LiveImpedance:
                                flexa.Ways[value.Index].SupportsLiveImpedance.EditableState = (bool)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.Diagnostic:
                                flexa.Ways[value.Index].SupportsDiagnostic.EditableState = (bool)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.LoadMonitor:
                                flexa.Ways[value.Index].SupportsLoadMonitor.EditableState = (bool)armoniaValue.Value;
                                break;
                            case ArmoniaOverrideLotoEnum.NominalImpedanceDetection:
                                flexa.Ways[value.Index].SupportsNominalImpedanceDetection.EditableState = (bool)armoniaValue.Value;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException(string.Format("Field {0} not found.", armoniaValue.Key));
                        }
                    }
                }
                // Hardware gain is set for every entry. In VMeterIncluded mode, Vrms and Vpeak
                // limits are forced to DbuVToLinear(26.0), replacing any override set just above;
                // dBu limiters and meters are shown and the Vpeak meter support is turned off.
                flexa.Ways[value.Index].HardwareGain.EditableState = value.Gain;
                if (value.OutputMode.HasValue && value.OutputMode.Value.Key == WayMode.VMeterIncluded)
                {
                    flexa.Ways[value.Index].OverrideMaxVrms.EditableState = ConversionHelper.DbuVToLinear(26.0);
                    flexa.Ways[value.Index].OverrideMaxVpeak.EditableState = ConversionHelper.DbuVToLinear(26.0);
                    flexa.Ways[value.Index].ShowDbuLimitersAndVmeters.EditableState = true;
                    flexa.Ways[value.Index].SupportsVpeakMeter.EditableState = false;
                }
                if (ignoreCycle)
                {
                    ignoreCycle = false;
                    continue;
                }
                // Both bridged configurations pair this way with the next index. If bridging
                // fails, the action fails with the entity partly changed and no file written.
                // After bridging succeeds, the first way of the pair is unmuted.
                if (value.Configuration.HasValue 
                    && (value.Configuration.Value == WayConfiguration.NVersusNPlusOneBridged || value.Configuration.Value == WayConfiguration.NVersusNBridged))
                {
                    if (!SpeakersConfigurationHelper.Bridge(flexa, value.Index, value.Index + 1))
                    {
                        SignalFailure();
                        return;
                    }
                    flexa.Ways[value.Index].Mute.Mute.EditableState = false;
                    ignoreCycle = true;
                }
                else if (!value.OutputMode.HasValue 
                    || value.OutputMode.Value.Key == WayMode.Bypass)
                {
                    flexa.Ways[value.Index].State.EditableState = WayState.Normal;
                }
            }

            // A second pass labels each way. With a model, the mode text is the configuration's
            // description and the amplifier label is the model's description. With only an output
            // mode, the label is "--" and the mode text is that mode's description. With neither,
            // both labels are empty strings.
            foreach (OutConfigurationDetailed configuration in m_outConfigurationsDetaileds)
            {
                object conf = null;
                if (configuration.Configuration != null)
                {
                    conf = configuration.Configuration.Value;
                }
                string speakerMode = string.Empty;
                string model = string.Empty;
                if (configuration.Model != null)
                {
                    speakerMode = ((EnumToCustomAttributeConverter)EnumToDescriptionConverter.Default).Convert(conf, null, null, null).ToString();
                    model = ((EnumToCustomAttributeConverter)EnumToDescriptionConverter.Default).Convert(configuration.Model.Value, null, null, null).ToString();
                } else if (configuration.OutputMode != null)
                {
                    model = "--";
                    speakerMode = ((EnumToCustomAttributeConverter)EnumToDescriptionConverter.Default).Convert(configuration.OutputMode.Value.Key, null, null, null).ToString();
                }

                flexa.Ways[configuration.Index].OutputConfiguration.EditableState = speakerMode;
                flexa.Ways[configuration.Index].ConnectedAmplifier.EditableState = model;
            }

            // The folder is the application data folder plus POWERSOFT_CUSTOM_MODELS_PRESET_PATH
            // plus the combined id, and it is created if absent. An existing default.pam is
            // deleted before the export writes a new one.
            string outputPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), POWERSOFT_CUSTOM_MODELS_PRESET_PATH, m_device.ModelId + m_uniqueId);
            if (!Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }
            string pamPath = Path.Combine(outputPath, LOTO_CUSTOM_PRESET_PATH);
            if(File.Exists(pamPath))
            {
                File.Delete(pamPath);
            }
            // The status tree is named after the custom model, not after the "LOTO" name given to
            // the entity above.
            ArmoniaPamHelper.Export(flexa.GetStatusTree(entityModel.Name, StatusOperation.New), pamPath);

            m_device.RawIEntity = flexa;
            SignalSuccess();
        }

        protected virtual void OnCommandSent()
        {
        }

        /// <summary>
        /// An abort is reported as failure.
        /// </summary>
        protected override void OnAborted()
        {
            SignalFailure();
        }

        protected override void OnPaused()
        {
        }

        protected override void OnReset()
        {
        }

        #endregion
    }
}
