/*
 * Macro token that makes sure a custom model for one device id exists and is registered with the
 * active custom models plugin. The constructor works out two per-user application data folders and
 * creates them if they are missing. It then loads the saved model list from the file in the second
 * folder. OnExecute reuses a stored model with the same unique id and current version, or builds
 * and signs a new one. It writes the list to both folders and then registers the model with the
 * plugin. The outcome is reported through SignalSuccess or SignalFailure.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.CustomModels;
using PowersoftSDK.Audio.CustomModels.Core.Xml;
using PowersoftSDK.PrivateSecurity;
using PowersoftSDK.PrivateSecurity.OemLicense;
using PowersoftSDK.Versioning;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Entities;
using PowersoftSDK.Extensions;
using PowersoftSDK.Macroing;
using PowersoftSDK.Plugins;
using PowersoftSDK.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class GenerateCustomModelMacroActionToken : MacroActionToken
    {
        #region Fields
        /// <summary>
        /// The same file name is used in both folders, so both files hold identical lists after
        /// each save.
        /// </summary>
        private const string LOTO_CUSTOM_FILE_PATH = @"Loto.xml";
        private const string ARMONIA_CUSTOM_MODELS_PATH = @"Powersoft\ArmoniaPlus\CustomModels";
        /// <summary>
        /// The {0} placeholder takes the version suffix built in the constructor.
        /// </summary>
        private const string PROMANAGER_CUSTOM_MODELS_PATH = @"Powersoft\ProManagerPlus{0}\CustomModels";

        private const string POWERSOFT_MANUFACTURER = @"Powersoft";

        private const string LOTO_DEVICE_FAMILY_GUID = @"ECD288D9-5685-4389-B4EF-DCC52D39F320";

        /// <summary>
        /// A stored model whose Version differs from this value is discarded and rebuilt in
        /// OnExecute.
        /// </summary>
        private const int LOTO_MODEL_VERSION = 6;

        private readonly string m_basedOn;

        private readonly string m_category;

        private readonly DeviceViewModel m_device;

        private readonly string m_customModelfolderPath;

        private readonly string m_customPowersoftModelfolderPath;

        private readonly int m_analogSources;

        private readonly string m_uniqueId;

        private readonly string m_customLotoDevicePath;

        private readonly string m_powersoftCustomLotoDevicePath;

        /// <summary>
        /// Loaded once in the constructor, extended in OnExecute and written back by
        /// saveCustomModels.
        /// </summary>
        private CustomModelsInfo m_models;

        private readonly XmlSerializer m_serializer;

        private readonly bool m_hasAES3;

        #endregion

        #region Constructors

        public GenerateCustomModelMacroActionToken(MacroAction action, Macro macro, string basedOn, string category, string uniqueId, int analogSources, bool hasAES3) : base(action, macro)
        {
            // The token reads the device from its action, so any other action type is rejected.
            DeviceMacroAction deviceMacroAction = action as DeviceMacroAction;
            if(deviceMacroAction == null)
            {
                throw new InvalidOperationException();
            }
            m_device = deviceMacroAction.Device;
            m_basedOn = basedOn;
            m_category = category;
            m_uniqueId = uniqueId;
            m_analogSources = analogSources;
            m_hasAES3 = hasAES3;

            m_serializer = XmlSerializerCache.Default.GetSerializer(typeof(CustomModelsInfo));
            m_customPowersoftModelfolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ARMONIA_CUSTOM_MODELS_PATH, POWERSOFT_MANUFACTURER);
            var versionSuffix = string.Empty;
            // For a beta build the suffix is a space plus the enum name; otherwise it is empty.
            // This gives beta and release builds separate folders.
            if (VersionHandler.Type == VersionType.Beta)
            {
                versionSuffix = " " + VersionType.Beta;
            }
            m_customModelfolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), string.Format(PROMANAGER_CUSTOM_MODELS_PATH, versionSuffix), POWERSOFT_MANUFACTURER);

            // The folders are created here so that the XmlWriter calls in saveCustomModels do not
            // fail on a missing directory.
            if (!Directory.Exists(m_customPowersoftModelfolderPath))
            {
                Directory.CreateDirectory(m_customPowersoftModelfolderPath);
            }
            if (!Directory.Exists(m_customModelfolderPath))
            {
                Directory.CreateDirectory(m_customModelfolderPath);
            }
            m_powersoftCustomLotoDevicePath = Path.Combine(m_customPowersoftModelfolderPath, LOTO_CUSTOM_FILE_PATH);
            m_customLotoDevicePath = Path.Combine(m_customModelfolderPath, LOTO_CUSTOM_FILE_PATH);
            // This must run after the file paths above are set, because it reads
            // m_customLotoDevicePath.
            initCustomModels();

        }

        /// <summary>
        /// Reads only the file in the second folder; the other file is only ever written. A missing
        /// or unreadable file, including malformed XML, leaves an empty list, and the next save
        /// overwrites both files with it.
        /// </summary>
        private void initCustomModels()
        {
            if (File.Exists(m_customLotoDevicePath))
            {
                try
                {
                    using (StreamReader stream = new StreamReader(m_customLotoDevicePath))
                    {
                        m_models = (CustomModelsInfo)m_serializer.Deserialize(stream);
                        foreach (CustomModelInfo modelInfo in m_models.Models)
                        {
                            modelInfo.UpdateChildsVersions();
                        }
                    }
                }
                catch (Exception)
                {
                    m_models = new CustomModelsInfo();
                    m_models.Models = new List<CustomModelInfo>();
                }
            }
            else
            {
                m_models = new CustomModelsInfo();
                m_models.Models = new List<CustomModelInfo>();
            }
        }

        /// <summary>
        /// Both files get the same list, written in order. If the first write throws, the second is
        /// not tried. Any exception is logged and signals failure, and the method returns false so
        /// OnExecute stops.
        /// </summary>
        private bool saveCustomModels()
        {
            try
            {
                using (XmlWriter writer = XmlWriter.Create(m_powersoftCustomLotoDevicePath))
                {
                    m_serializer.Serialize(writer, m_models);
                }
                using (XmlWriter writer = XmlWriter.Create(m_customLotoDevicePath))
                {
                    m_serializer.Serialize(writer, m_models);
                }
                return true;
            }
            catch (Exception exception)
            {
                LogManager.WriteError("Cannot save custom models xml");
                LogManager.WriteError(exception.GetLogMessage(null));
                SignalFailure();
                return false;
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// An aborted run is reported as a failure of the action.
        /// </summary>
        protected override void OnAborted()
        {
            SignalFailure();
        }

        protected virtual void OnCommandSent()
        {
        }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            // A stored model with no Version counts as version 0, so it is also removed and
            // rebuilt. For example, a stored model at version 5 is replaced by a new one at
            // version 6.
            CustomModelInfo model = m_models.Models.FirstOrDefault(m => m.UniqueId == m_uniqueId);
            if (model != null && model.Version.GetValueOrDefault() != LOTO_MODEL_VERSION)
            {
                m_models.Models.Remove(model);
                model = null;
            }
            if (model == null)
            {
                model = new CustomModelInfo();
                model.BasedOn = m_basedOn;
                model.Category = m_category;
                model.Description = "Loto Device";
                model.DeviceFamily = new CustomModelFamily();
                model.DeviceFamily.Description = m_device.DspType.ToString();
                model.DeviceFamily.GUID = LOTO_DEVICE_FAMILY_GUID + m_device.DspType.ToString();
                model.DeviceFamily.DspType = m_device.DspType;
                model.DeviceFamily.MemorySlots = new List<MemorySlotInfo>();
                model.Image = new CustomModelImage();
                model.Image.IsRackable = false.ToString();
                model.Image.RackSlots = "1";
                model.UseCustomFirmwareFeed = false;
                model.Manufacturer = POWERSOFT_MANUFACTURER;
                model.ManufacturerId = "-";
                model.Name = "LOTO";
                model.SortingIndex = "-100";
                model.TypeName = m_uniqueId;
                model.UniqueId = m_uniqueId;
                model.Version = LOTO_MODEL_VERSION;
                model.CustomProperties = new List<PropertyInfo>();
                // A Dante device always reports 2 input channels. For example, with 4 analog
                // sources a Dante device gets 2 and any other device gets 4.
                model.CustomProperties.Add(new PropertyInfo
                {
                    Name = "NumberOfInputChannels",
                    Value = m_device.IsDante ? 2 : m_analogSources
                });
                model.CustomProperties.Add(new PropertyInfo
                {
                    Name = "AnalogAvailableSources",
                    Value = m_analogSources
                });
                model.CustomProperties.Add(new PropertyInfo
                {
                    Name = "IsHidden",
                    Value = true,
                });
                model.DeviceFamily.MemorySlots.Add(new MemorySlotInfo
                {
                    MemoryType = MemoryTypeEnum.Factory,
                    PresetSlots = 0
                });
                model.DeviceFamily.MemorySlots.Add(new MemorySlotInfo
                {
                    MemoryType = MemoryTypeEnum.User,
                    PresetSlots = 0
                });
                model.CustomInterfaces = new List<InterfaceInfo>();
                // The AES3 interface entry is added only when the parsed configuration said the
                // device has AES3.
                if (m_hasAES3)
                {
                    model.CustomInterfaces.Add(new InterfaceInfo
                    {
                        IdKey = "Interface_HasAES3"
                    });
                }
                // The signature is taken from a separate CustomModelInfo built from the model, and
                // IsCheckValidation is set on that object only. It is serialized and encrypted,
                // and the result is stored on the model.
                SimplerAES simplerAES = new SimplerAES();
                CustomModelInfo toSign = new CustomModelInfo(model);
                toSign.IsCheckValidation = true;
                model.UpdateChildsVersions();
                string json = ProtectionHelper.SerializeData(toSign);
                model.Signature = simplerAES.Encrypt(json);

                // The new model is saved before plugin registration. On a failed save, failure has
                // already been signalled, so the method just returns.
                m_models.Models.Add(model);
                if (!saveCustomModels())
                    return;
            }
            // Both a reused model and a newly built one go through plugin registration; without
            // the plugin the action fails.
            CustomModelsPlugin customModelPlugin = PluginManager.ActivePlugins.OfType<CustomModelsPlugin>().FirstOrDefault();
            if (customModelPlugin == null)
            {
                LogManager.WriteError("customModelPlugin not found");
                SignalFailure();
                return;
            }
            // The plugin is searched for basedOn followed by the unique id. For example, basedOn
            // "A" with unique id "B" looks for "AB".
            bool alreadyExists = customModelPlugin.Models.FirstOrDefault(m => m.UniqueId == m_basedOn + m_uniqueId) != null;
            if (alreadyExists)
            {
                LogManager.WriteInformation(string.Format("Model {0} already exists", model.UniqueId));
            }
            // When the model already exists, AddCustomModel is skipped by the short-circuit and
            // the action succeeds.
            if (alreadyExists || customModelPlugin.AddCustomModel(model, m_customModelfolderPath))
            {
                SignalSuccess();
            }
            else
            {
                LogManager.WriteError(string.Format("Cannot add custom model {0}", model.UniqueId));
                SignalFailure();
            }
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
